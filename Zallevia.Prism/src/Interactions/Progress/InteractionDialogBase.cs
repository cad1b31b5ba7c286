/*
 * Base for progress dialogs that raise Closed when told to close. It also finds the first such
 * dialog among a grid's children.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zallevia.Prism.Interactions.Progress
{
    public class InteractionDialogBase : UserControl
    {
        public event EventHandler Closed;

        public void Close()
        {
            OnClose(EventArgs.Empty);
        }

        protected virtual void OnClose(EventArgs e)
        {
            var handler = Closed;
            if (handler != null)
                handler(this, e);
        }

        public static UIElement FindDialog(Grid parent)
        {
            var enumerator = parent.Children.GetEnumerator();
            UIElement elm = null;

            // The loop stops at the first InteractionDialogBase it finds, so with several dialogs
            // only the earliest child is returned; null means the grid has none.
            while (enumerator.MoveNext() && elm == null)
            {
                if (enumerator.Current is InteractionDialogBase)
                    elm = (UIElement)enumerator.Current;
            }
            return elm;
        }
    }
}
