/*
 * Lets XAML mark a TextBox so that it takes keyboard focus each time it becomes visible. Setting
 * the attached value runs the change callback. The callback first removes the text box's
 * IsVisibleChanged handler and adds it back only when the new value is true, so a text box holds
 * that handler at most once. Elements that are not a TextBox are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Zallevia.Sequencer.UiSharedHelperClasses.Shared 
{
    public class TextBoxAutoFocusExtension
    {
        #region construction

        #endregion

        #region Properties

        /// <summary>
        /// Registered under the name AutoFocus with a default of false; GetAutoFocus and
        /// SetAutoFocus read and write through this field.
        /// </summary>
        public static readonly DependencyProperty SelectOnMouseDownProperty =
            DependencyProperty.RegisterAttached(
                "AutoFocus",
                typeof(bool),
                typeof(TextBoxAutoFocusExtension),
                new PropertyMetadata(false, HandleAutoFocus));

        #endregion

        #region methods

        public static bool GetAutoFocus(DependencyObject element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (bool)element.GetValue(SelectOnMouseDownProperty);
        }

        /// <summary>
        /// the function takes an attachment point element which is here
        /// a text box control and sets its "autofocus" property to the given value
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetAutoFocus(DependencyObject element, bool value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(SelectOnMouseDownProperty, value);
        }

        private static void HandleAutoFocus(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextBox)) return;

            TextBox textBox = d as TextBox;

            // Removing first stops repeated true assignments from stacking duplicate handlers;
            // removing a handler that is not attached does nothing.
            Unsubscribe(textBox);

            if (true.Equals(e.NewValue))
                Subscribe(textBox);
        }

        private static void Unsubscribe(TextBox textBox)
        {
            textBox.IsVisibleChanged -= TextBoxOnIsVisibleChanged;
        }

        private static void Subscribe(TextBox textBox)
        {
            textBox.IsVisibleChanged += TextBoxOnIsVisibleChanged;
        }

        private static void TextBoxOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Acts only when the box has just become visible; hiding it leaves focus where it is.
            if ((sender as TextBox).IsVisible) (sender as TextBox).Focus();
        }

        #endregion
    }
}
