using System.Windows.Controls;

namespace Zallevia.CustomControls
{
    /// <summary>
    /// TabControl that hosts the tabs of a region. It keeps TabControl's look and behaviour.
    /// </summary>
    public class TabRegion : TabControl
    {
    }
}
