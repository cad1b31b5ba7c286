/*
 * Tracks the main layout's state: whether the left selection region is expanded, and whether the
 * sequence view or the empty view is shown. It subscribes to selection-expanded and
 * selected-project events through the event aggregator. When the bound commands run, it publishes
 * CAD rendering area resize begin and end events. The expand and collapse commands publish begin
 * at once, then wait on a background task until ExpandedLeft reaches the new state before
 * publishing end.
 */
using System;
using System.Threading.Tasks;
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiMainLayout.Views;
using Microsoft.Practices.Unity;
using Zallevia.Sequencer.Entities.ProgramElements;
using System.Threading;

namespace Zallevia.Sequencer.UiMainLayout.ViewModels
{
    public class MainLayoutViewModel : BindableBase
    {
        #region Fields

        private bool _expandedLeft;

        private IEventAggregator _eventAggregator;

        private string _currentMainRegionName;
        private IRegionManager _contentLayoutContentRegionManager;

        private bool _emptyViewVisible;
        private bool _sequenceViewVisible;

        #endregion Fields

        #region Properties

        public bool ExpandedLeft
        {
            get { return _expandedLeft; }
            set { SetProperty(ref _expandedLeft, value); }
        }

        public bool EmptyViewVisible
        {
            get { return _emptyViewVisible; }
            set { SetProperty(ref _emptyViewVisible, value); }
        }

        public bool SequenceViewVisible
        {
            get { return _sequenceViewVisible; }
            set { SetProperty(ref _sequenceViewVisible, value); }
        }

        public DelegateCommand CadResizeBeginCommand { get; set; }

        public DelegateCommand CadResizeEndCommand { get; set; }

        public DelegateCommand SelectionRegionExpandedCommand { get; set; }

        public DelegateCommand SelectionRegionCollapsedCommand { get; set; }


        #endregion Properties

        #region Constructors

        /// <summary>
        /// Both visibility flags start true, and stay that way until the first
        /// SelectedProjectChangedEvent picks one of them.
        /// </summary>
        public MainLayoutViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IUnityContainer container)
        {
            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<SelectionChangeExpandedEvent>().Subscribe(SelectionExpandedChanged);
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(SelectedProjectChangedEvent);

            _contentLayoutContentRegionManager = regionManager;


            // Starting expanded means a collapse command's task waits until
            // SelectionChangeExpandedEvent reports false.
            this.ExpandedLeft = true;

            this.SequenceViewVisible = true;
            this.EmptyViewVisible = true;

            CadResizeBeginCommand = new DelegateCommand(CadResizeBeginCommandExecute);
            CadResizeEndCommand = new DelegateCommand(CadResizeEndCommandExecute);

            SelectionRegionExpandedCommand = new DelegateCommand(SelectionRegionExpandedCommandExecute);
            SelectionRegionCollapsedCommand = new DelegateCommand(SelectionRegionCollapsedCommandExecute);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Publishes resize begin right away, but publishes resize end only once the region reports
        /// that it is expanded.
        /// </summary>
        private void SelectionRegionExpandedCommandExecute()
        {
            _eventAggregator.GetEvent<CadRenderingAreaResizeBegin>().Publish(true);

            var task = new Task(() => 
            {
                // Checks every 50 ms on a thread-pool thread. ExpandedLeft only changes in
                // SelectionExpandedChanged, so the loop ends after SelectionChangeExpandedEvent
                // delivers true. If the flag is already true, end is published at once.
                while (this.ExpandedLeft == false)
                {
                    Thread.Sleep(50);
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
                // Mirrors the expand case: it waits every 50 ms until SelectionChangeExpandedEvent
                // delivers false.
                while (this.ExpandedLeft == true)
                {
                    Thread.Sleep(50);
                }
                _eventAggregator.GetEvent<CadRenderingAreaResizeEnd>().Publish(true);

            });
            task.Start();
        }

        /// <summary>
        /// The plain begin and end commands publish right away, with no wait on the expanded state.
        /// </summary>
        private void CadResizeBeginCommandExecute()
        {
            _eventAggregator.GetEvent<CadRenderingAreaResizeBegin>().Publish(true);
        }

        private void CadResizeEndCommandExecute()
        {
            _eventAggregator.GetEvent<CadRenderingAreaResizeEnd>().Publish(true);
        }

        #region EventHandling

        /// <summary>
        /// This is the only writer of ExpandedLeft after construction, and it is what lets the
        /// waiting tasks finish.
        /// </summary>
        private void SelectionExpandedChanged(bool expanded)
        {
            this.ExpandedLeft = expanded;
        }

        /// <summary>
        /// A null project shows the empty view; any other project shows the sequence view. After
        /// this runs, the two flags are always opposite.
        /// </summary>
        private void SelectedProjectChangedEvent(Project project)
        {
            if (project == null)
            {
                this.SequenceViewVisible = false;
                this.EmptyViewVisible = true;
            }
            if (project != null)
            {
                this.EmptyViewVisible = false;
                this.SequenceViewVisible = true;
            }
        }
        #endregion EventHandling
        #endregion Methods
    }
}
