// Stand-in for the Prism library (not served by NuGet here): named regions on ContentControls that
// show one active view each.
using System.Windows;
using System.Windows.Controls;

namespace Prism.Navigation.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegion
    {
        IEnumerable<object> ActiveViews { get; }
        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);
        void Activate(object view);
        void Deactivate(object view);
    }

    public class RegionManager : IRegionManager, IRegionCollection
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager));

        private readonly Dictionary<string, IRegion> _regions = new();

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        /// <summary>
        /// Gives the regions named inside the target's logical tree to the region manager; the
        /// content of a region belongs to the manager of that content.
        /// </summary>
        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            // Unlike Prism, where this only sets an attached property, the stub walks the logical
            // tree once, right now. A region added later is never registered. The walk stops at
            // each region host, so regions nested inside one stay unknown until Add creates a
            // scoped manager. Add also keeps no list of views, as Prism does.
            var name = GetRegionName(target);
            if (name != null && target is ContentControl host && value is RegionManager manager)
            {
                manager._regions[name] = new Region(host, manager);
                return;
            }
            foreach (var child in LogicalTreeHelper.GetChildren(target).OfType<DependencyObject>())
                SetRegionManager(child, value);
        }

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => _regions[regionName];
    }

    /// <summary>
    /// Activating a view shows it as the host's content and marks it and its DataContext active.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ContentControl _host;
        private readonly IRegionManager _regionManager;

        public Region(ContentControl host, IRegionManager regionManager)
        {
            _host = host;
            _regionManager = regionManager;
        }

        public IEnumerable<object> ActiveViews => _host.Content == null ? Array.Empty<object>() : new[] { _host.Content };

        public IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            if (!createRegionManagerScope)
                return _regionManager;
            var scoped = new RegionManager();
            RegionManager.SetRegionManager((DependencyObject)view, scoped);
            return scoped;
        }

        public void Activate(object view)
        {
            if (_host.Content != null && _host.Content != view)
                Deactivate(_host.Content);
            _host.Content = view;
            SetActive(view, true);
        }

        public void Deactivate(object view)
        {
            if (_host.Content == view)
                _host.Content = null;
            SetActive(view, false);
        }

        private static void SetActive(object view, bool isActive)
        {
            if (view is IActiveAware activeView)
                activeView.IsActive = isActive;
            if (view is FrameworkElement { DataContext: IActiveAware activeViewModel })
                activeViewModel.IsActive = isActive;
        }
    }
}
