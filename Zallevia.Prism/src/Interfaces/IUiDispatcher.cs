/*
 * Abstracts posting an action to the UI thread, so callers need no direct dispatcher.
 */
using System;

namespace Zallevia.Prism.Interfaces
{
	public interface IUiDispatcher
	{
		void Dispatch( Action action );
	}
}
