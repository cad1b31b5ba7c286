/*
 * Contract for objects that accept a Prism region manager assigned from outside.
 */
using Microsoft.Practices.Prism.Regions;

namespace Zallevia.Sequencer.Shared.Prism
{
    public interface IRegionManagerAware
    {
        IRegionManager RegionManager { get; set; }
    }
}
