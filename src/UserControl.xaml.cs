using System.Windows;
using System.Windows.Controls;

namespace RadioConnectionManager
{
    /// <summary>
    /// Interaction logic for MeterControl.xaml
    /// </summary>
    public partial class UserControl
    {
    }
}
