/*
 * Posts actions to a given WPF dispatcher through the IUiDispatcher abstraction.
 */
using System;
using System.Windows.Threading;
using Zallevia.Prism.Interfaces;

namespace Zallevia.Prism.Helper
{
	public class UiDispatcher : IUiDispatcher
	{
		private readonly Dispatcher _dispatcher;

		public UiDispatcher( Dispatcher dispatcher )
		{
			_dispatcher = dispatcher;
		}

		public void Dispatch( Action action )
		{
			// BeginInvoke queues the action and returns without waiting for it to run.
			_dispatcher.BeginInvoke( action );
		}
	}
}
