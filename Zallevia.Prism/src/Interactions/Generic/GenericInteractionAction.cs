/*
 * A Grid trigger action that reacts to a generic interaction request by showing the configured
 * Dialog over the grid, spanning every row and column. The dialog is loaded with the request's
 * entity. Its confirm and cancel events share one handler, which detaches itself and removes the
 * dialog. On OK the handler passes the dialog's entity to the request's callback; otherwise it
 * runs the cancel callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Zallevia.Prism.Interactions.Generic.Requests;
using Zallevia.Prism.Interfaces.Interactions.Generic;

namespace Zallevia.Prism.Interactions.Generic
{
    public enum InteractionType
    {
        OK,
        Cancel
    }

    public class GenericInteractionAction<T> : TriggerAction<Grid>
    {
        public static readonly DependencyProperty DialogProperty = DependencyProperty.Register("Dialog", typeof(GenericInteractionDialogBase), typeof(GenericInteractionAction<T>), new PropertyMetadata(null));

        public GenericInteractionDialogBase Dialog
        {
            get { return (GenericInteractionDialogBase)GetValue(DialogProperty); }
            set { SetValue(DialogProperty, value); }
        }

        protected override void Invoke( object parameter )
        {
            // A parameter of any other type is ignored and nothing is shown.
            var context = parameter as GenericInteractionRequestEventArgs<T>;
            if (context != null)
                SetDialog(context.Entity, context.Callback, context.CancelCallback, null);
        }

        private void SetDialog( T entity, Action<T> callback, Action cancelCallback,
                                UIElement element ) {
            // A Dialog that does not implement IGenericInteractionView<T> for this T is never
            // shown, and neither callback runs.
            if (Dialog is IGenericInteractionView<T>) {
                var interactionView = Dialog as IGenericInteractionView<T>;

                interactionView.SetEntity( entity );

                EventHandler handler = null;
                handler = ( s, e ) =>
                          {
                              Dialog.ConfirmEventHandler -= handler;
                              Dialog.CancelEventHandler -= handler;
                              AssociatedObject.Children.Remove(Dialog);

                              // The args are matched by their string form, which
                              // GenericInteractionDialogBase's private args class sets to the
                              // InteractionType name.
                              if (e.ToString() == InteractionType.OK.ToString())
                                  callback(interactionView.GetEntity());
                              else
                                  cancelCallback();
                          };

                Dialog.ConfirmEventHandler += handler;
                Dialog.CancelEventHandler += handler;
                // A grid with no row definitions still has one implicit row, so the span is at
                // least 1; with three rows the dialog spans all three.
                Dialog.SetValue(Grid.RowSpanProperty, AssociatedObject.RowDefinitions.Count == 0 ? 1 : AssociatedObject.RowDefinitions.Count);
                Dialog.SetValue(Grid.ColumnSpanProperty, AssociatedObject.ColumnDefinitions.Count == 0 ? 1 : AssociatedObject.ColumnDefinitions.Count);
                AssociatedObject.Children.Add(Dialog);
            }
        }
    }
}
