using System.Windows;
using RadioConnectionManager.Models;
using RadioConnectionManager.ViewModels;

namespace RadioConnectionManager.Views
{
    /// <summary>
    /// Main window: the radios found on the network and the panel of the connected one.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Construction
        public MainWindow()
        {
            InitializeComponent();
            // The view model subscribes to discovery as it is built.
            DataContext = new MainWindowViewModel();
        }
        #endregion

        #region Event Handlers
        // With no radio picked the buttons do nothing.
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            (radioList.SelectedItem as RadioModel)?.ConnectRadio();
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            (radioList.SelectedItem as RadioModel)?.DisconnectRadio();
        }
        #endregion
    }
}
