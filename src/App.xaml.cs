/*
 * Starts the FlexLib API under this program's name when the WPF application launches, and closes
 * the API session on exit before base shutdown runs.
 */
using System.Windows;
using Flex.Smoothlake.FlexLib;

namespace RadioConnectionManager {

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {

        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);
            API.ProgramName = "RadioConnectionManager";
            API.Init();

        }
        protected override void OnExit(ExitEventArgs e) {
            API.CloseSession();
            base.OnExit(e);
        }
        private void Application_Startup(object sender, StartupEventArgs e) {

            API.ProgramName = "RadioConnectionManager";
            // Sets the non-GUI flag and program name before Init is called.
            API.IsGUI = false;
            API.Init();

        }
    }
}
