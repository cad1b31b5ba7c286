/*
 * Pushes a Prism region manager into a view object, into its DataContext, or into both when each
 * implements IRegionManagerAware; anything else is left unchanged.
 */
using System.Windows;
using Microsoft.Practices.Prism.Regions;

namespace Zallevia.Sequencer.Shared.Prism
{
    public class RegionManagerAware
    {
        public static void SetRegionManagerAware(object item, IRegionManager regionManager)
        {
            // any view that is added and supports IRegionManagerAware  
            var regionManagerAwareObj = item as IRegionManagerAware;
            if (regionManagerAwareObj != null)
            {
                regionManagerAwareObj.RegionManager = regionManager;
            }

            // any view that has IRegionManagerAware in DataContext  
            var frameworkItem = item as FrameworkElement;
            // Only FrameworkElements have a DataContext, so a plain object gets only the direct
            // assignment above, and a null item passes both checks untouched.
            if (frameworkItem != null)
            {
                var dataContext = frameworkItem.DataContext as IRegionManagerAware;
                if (dataContext != null)
                {
                    dataContext.RegionManager = regionManager;
                }
            }

        }
    }
}
