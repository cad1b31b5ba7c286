/*
 * Holds the text shown for one combo box entry and a flag for whether it can be selected. Both
 * setters use Prism's SetProperty, so bound views are notified only when a value actually changes.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiSharedHelperClasses.Shared
{
    public class ComboBoxIndexValueItem:BindableBase
    {
        #region construction
        public ComboBoxIndexValueItem(string displayString)
        {
            // Sets the field directly, so construction raises no change notification.
            _displayString = displayString;
        }

        #endregion

        #region Properties

        private bool _isSelectable;

        public bool IsSelectable
        {
            get { return _isSelectable; }
            set { SetProperty(ref _isSelectable, value); }
        }

        private string _displayString;
        public string DisplayString
        {
            get { return _displayString; }
            set { SetProperty(ref _displayString, value); }
        }

       #endregion





    }


}
