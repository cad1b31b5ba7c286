using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.Shared.Helper
{
    /// <summary>
    /// Combo box entry pairing shown text with a value. Only DisplayString raises change
    /// notification, so assigning Value later does not refresh bindings.
    /// </summary>
    public class ComboboxItemViewModel<T> : BindableBase
    {
        private string _displayString;
        public string DisplayString
        {
            get { return _displayString; }
            set { SetProperty(ref _displayString, value); }
        }

        public T Value { get; set; }

        public ComboboxItemViewModel(string displayString)
        {
            DisplayString = displayString;
        }

        public ComboboxItemViewModel(string displayString, T value)
            : this(displayString)
        {
            Value = value;
        }

        /// <summary>
        /// Find a ComboboxItemViewModel instance inside a list with a Value property equal to the provided value.
        /// </summary>
        /// <param name="items">List to search in.</param>
        /// <param name="value">Value to search for.</param>
        /// <returns>Either the matching list item or null.</returns>
        public static ComboboxItemViewModel<T> FindComboBoxItemWithValue(IEnumerable<ComboboxItemViewModel<T>> items, T value)
        {
            // A null list throws. An empty list returns null.
            foreach (var item in items)
            {
                // A null Value matches only a null search value. Otherwise Equals decides, and the
                // first match wins.
                if (item.Value == null && value == null || item.Value != null && item.Value.Equals(value))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
