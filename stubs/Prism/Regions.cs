// Stand-in for Prism 5's Microsoft.Practices.Prism.Regions: only the members the program calls.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        /// <summary>
        /// Shows a view of the type in the region of that name: at once where the region already
        /// exists, else when it appears.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public interface IRegionViewRegistry
    {
    }

    /// <summary>
    /// Regions are ContentControls marked with the attached RegionName. A region shows the view
    /// first registered for its name, created by the view factory the start hands in (the
    /// container). The instance side touches no WPF type, so service modules run without WPF.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private readonly Dictionary<string, Type> _views = new Dictionary<string, Type>();
        private readonly Func<Type, object> _viewFactory;

        public RegionManager(Func<Type, object> viewFactory)
        {
            _viewFactory = viewFactory;
            RegionHosts.Current = this;
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!_views.ContainsKey(regionName))
            {
                _views.Add(regionName, viewType);
                if (RegionHosts.Hosts.TryGetValue(regionName, out object host))
                {
                    Show(host, viewType);
                }
            }
            return this;
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var regionName = (string)e.NewValue;
            if (regionName == null)
            {
                return;
            }

            RegionHosts.Hosts[regionName] = d;
            RegionManager manager = RegionHosts.Current;
            if (manager != null && manager._views.TryGetValue(regionName, out Type viewType))
            {
                manager.Show(d, viewType);
            }
        }

        private void Show(object host, Type viewType)
        {
            ((ContentControl)host).Content = _viewFactory(viewType);
        }
    }

    /// <summary>
    /// The region hosts of the running program, kept apart from RegionManager so that its
    /// instances load no WPF type.
    /// </summary>
    internal static class RegionHosts
    {
        internal static readonly Dictionary<string, object> Hosts = new Dictionary<string, object>();

        internal static RegionManager Current;
    }
}
