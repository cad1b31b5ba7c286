using System.Windows;

namespace Zallevia.Sequencer
{
    /// <summary>
    /// The start: builds the container, makes the shell the main window (the view models take it as
    /// their dialog owner), initializes the service modules, then the view modules, and shows the shell.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            IUnityContainer container = Bootstrapper.CreateContainer();
            var shell = new Shell(container);
            MainWindow = shell;

            Bootstrapper.InitializeModules(container, Bootstrapper.ServiceModules);
            Bootstrapper.InitializeModules(container, Bootstrapper.ViewModules);

            shell.Show();
        }
    }
}
