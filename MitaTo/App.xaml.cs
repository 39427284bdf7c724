using System.Windows;

namespace MitaTo
{
    /// <summary>
    /// Starts the tool: the main window checks for a running copy, registers the services and
    /// starts everything else once it is loaded.
    /// </summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window = new MainWindow();
            window.Show();
        }
    }
}
