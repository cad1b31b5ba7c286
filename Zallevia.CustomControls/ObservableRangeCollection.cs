using System.Collections.ObjectModel;

namespace Zallevia.CustomControls
{
    /// <summary>
    /// The ObservableCollection the selection pane keeps its selected items in.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }
    }
}
