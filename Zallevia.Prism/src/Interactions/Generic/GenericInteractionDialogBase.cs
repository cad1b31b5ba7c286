/*
 * Base user control for generic dialogs. Ok and Cancel each raise their own event, with args whose
 * ToString gives the interaction type name.
 */
using System;
using System.Windows.Controls;

namespace Zallevia.Prism.Interactions.Generic
{
    public class GenericInteractionDialogBase : UserControl
    {
        public event EventHandler ConfirmEventHandler;
        public event EventHandler CancelEventHandler;

        public virtual void Ok() {
            OnClose(new InteractionEventArgs(InteractionType.OK));
        }

        public virtual void Cancel() {
            OnClose(new InteractionEventArgs(InteractionType.Cancel));
        }

        private void OnClose( InteractionEventArgs e ) {
            // Only one event fires per call: Ok goes to ConfirmEventHandler and Cancel to
            // CancelEventHandler.
            EventHandler handler = e.Type == InteractionType.OK
                                       ? ConfirmEventHandler
                                       : CancelEventHandler;

            if (handler != null)
                handler(this, e);
        }

        private class InteractionEventArgs : EventArgs
        {
            internal InteractionType Type { get; private set; }

            internal InteractionEventArgs(InteractionType type)
            {
                Type = type;
            }

            /// <summary>
            /// GenericInteractionAction compares this string with InteractionType.OK.ToString(), so
            /// it must stay the enum member's name.
            /// </summary>
            public override string ToString()
            {
                return Type.ToString();
            }
        }
    }
}
