/*
 * Code-behind for a WPF user control whose visual content is defined in XAML and loaded by the
 * constructor.
 */
using System.Windows.Controls;
using Flex.Smoothlake.FlexLib;
using Flex.Util;
using Flex.UiWpfFramework.Controls;
using Flex.UiWpfFramework;

namespace RadioConnectionManager
{
    /// <summary>
    /// MeterControl user control.
    /// </summary>
    public partial class MeterControl : UserControl
    {
        #region Construction
        public MeterControl()
        {
            // Builds the XAML-declared element tree; without this call the control would render
            // empty.
            InitializeComponent();
        }
        #endregion
    }
}
