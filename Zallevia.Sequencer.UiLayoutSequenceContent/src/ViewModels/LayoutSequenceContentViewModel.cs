/*
 * Keeps the expand state of the right-hand resource area and brackets its resize with begin and
 * end events for the CAD rendering area. The constructor subscribes to two aggregator events. One
 * keeps ExpandedRight in step with the resource area, and the other gates the EnableTabsAsideTest
 * flag. The expand and collapse commands publish the resize begin event at once. A background task
 * then publishes the resize end event only after ExpandedRight has reached the new state.
 */
using System.Threading.Tasks;
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiLayoutSequenceContent.ViewModels
{
    /// <summary>
    /// ViewModel for LayoutSequenceContent
    /// </summary>
    public class LayoutSequenceContentViewModel : BindableBase
    {
        #region Members
        /// <summary>
        /// Written only by ResourcesExpandedChanged after construction, and polled by the
        /// background tasks of the expand and collapse commands.
        /// </summary>
        private bool _expandedRight;
        private bool _enableTabsAsideTest;
        
        /// <summary>
        /// EventAggregator for the application
        /// </summary>
        private IEventAggregator _eventAggregator;
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the indicator if the right region is expanded
        /// </summary>
        public bool ExpandedRight
        {
            get { return _expandedRight; }
            set { SetProperty(ref _expandedRight, value); }
        }

        public bool EnableTabsAsideTest
        {
            get { return _enableTabsAsideTest; }
            set { SetProperty(ref _enableTabsAsideTest, value); }
        }

        /// <summary>
        /// Raises no change notification and is only read, in HandleEnableTabsAsideTestChanged.
        /// </summary>
        public bool IsTestTabSelected { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// Executed, if the cad area resize should begin
        /// </summary>
        public DelegateCommand CadResizeBeginCommand { get; set; }
        
        /// <summary>
        /// Executed, if the cad area resize should end
        /// </summary>
        public DelegateCommand CadResizeEndCommand { get; set; }

        /// <summary>
        /// Execute command, if the resource area has expanded
        /// </summary>
        public DelegateCommand SelectionRegionExpandedCommand { get; set; } 
        
        /// <summary>
        /// Execute command, if the resource area has collapsed
        /// </summary>
        public DelegateCommand SelectionRegionCollapsedCommand { get; set; }

        #endregion


        #region C'tor
        /// <summary>
        /// Instantiates a new instance of <see cref="LayoutSequenceContentViewModel" />-class.
        /// </summary>
        public LayoutSequenceContentViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Subscribing first lets incoming expand state updates feed ExpandedRight, which the
            // command tasks wait on.
            _eventAggregator.GetEvent<ResourcesChangeExpandedEvent>().Subscribe(ResourcesExpandedChanged);

            CadResizeBeginCommand = new DelegateCommand(CadResizeBeginCommandExecute);
            CadResizeEndCommand = new DelegateCommand(CadResizeEndCommandExecute);
            SelectionRegionExpandedCommand = new DelegateCommand(SelectionRegionExpandedCommandExecute);
            SelectionRegionCollapsedCommand = new DelegateCommand(SelectionRegionCollapsedCommandExecute);

            // Starts as expanded, so a collapse command waits for the first event that reports
            // false.
            ExpandedRight = true;
            EnableTabsAsideTest = true;
            _eventAggregator.GetEvent<EnableTabsAsideTestChangedEvent>().Subscribe(HandleEnableTabsAsideTestChanged);
        }

        /// <summary>
        /// Returns at once, so the command does not block its caller while the resize is waiting to
        /// finish.
        /// </summary>
        private void SelectionRegionExpandedCommandExecute()
        {
            _eventAggregator.GetEvent<CadRenderingAreaResizeBegin>().Publish(true);
            var task = new Task(() =>
            {
                // Polls every 50 ms on a thread pool thread. If ExpandedRight is already true, the
                // loop is skipped and the end event follows the begin event at once.
                while (!ExpandedRight)
                {
                    System.Threading.Thread.Sleep(50);
                }
                _eventAggregator.GetEvent<CadRenderingAreaResizeEnd>().Publish(true);
            });
            task.Start();
        }
        private void SelectionRegionCollapsedCommandExecute()
        {
            _eventAggregator.GetEvent<CadRenderingAreaResizeBegin>().Publish(true);
            var task = new Task(() =>
            {
                // Mirror of the expand case: the end event waits until an update sets
                // ExpandedRight to false.
                while (ExpandedRight)
                {
                    System.Threading.Thread.Sleep(50);
                }
                _eventAggregator.GetEvent<CadRenderingAreaResizeEnd>().Publish(true);
            });
            task.Start();
        }

        /// <summary>
        /// Publishes only the begin event, and the caller must run CadResizeEndCommand to close the
        /// bracket.
        /// </summary>
        private void CadResizeBeginCommandExecute()
        {
            _eventAggregator.GetEvent<CadRenderingAreaResizeBegin>().Publish(true);
        }

        private void CadResizeEndCommandExecute()
        {
            _eventAggregator.GetEvent<CadRenderingAreaResizeEnd>().Publish(true);
        }

        /// <summary>
        /// Changes the indiication if the resource area is expanded/collapsed
        /// </summary>
        private void ResourcesExpandedChanged(bool expanded)
        {
            // Goes through the property setter, so a bound view is notified and any waiting
            // command task can finish.
            ExpandedRight = expanded;
        }
        #endregion //C'tor

        #region Event Handler From Event Aggregator
        private void HandleEnableTabsAsideTestChanged(bool enable)
        {
            // Incoming values are ignored unless the test tab is selected, and EnableTabsAsideTest
            // then keeps its last value.
            if (IsTestTabSelected)
                EnableTabsAsideTest = enable;
        }
        #endregion
    }
}
