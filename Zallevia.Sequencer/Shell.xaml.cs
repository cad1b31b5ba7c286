using System.ComponentModel;
using Zallevia.CustomWindow;
using Zallevia.Sequencer.ServiceApplicationShutdownTask.Interface;

namespace Zallevia.Sequencer
{
    /// <summary>
    /// The main window with the toolbar, content and status bar regions. Closing first runs the
    /// application's shutdown tasks (e.g. the disconnect from the PLC), then closes.
    /// </summary>
    public partial class Shell : ZalleviaMainWindow
    {
        private readonly IUnityContainer _container;
        private bool _shutdownStarted;
        private bool _shutdownDone;

        public Shell(IUnityContainer container)
        {
            _container = container;
            InitializeComponent();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (_shutdownDone)
            {
                return;
            }

            e.Cancel = true;
            if (_shutdownStarted)
            {
                return;
            }

            _shutdownStarted = true;
            _container.Resolve<IApplicationShutdownTasksService>().StartApplicationShutdownTasks(shutdown =>
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    _shutdownDone = shutdown;
                    _shutdownStarted = false;
                    if (shutdown)
                    {
                        Close();
                    }
                })));
        }
    }
}
