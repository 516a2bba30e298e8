// Stand-in for Prism's Prism.Regions (Prism.Wpf; not served): named regions holding views, with the
// calls UI.WpfCore.Services.RegionManager makes. A host (the main window) adds a region by name and
// shows its active views as they change, as Prism's region adapters do; a view registered with a
// region no host has added brings the region into being.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
        IRegionManager AddToRegion(string regionName, object view);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }
        void Add(IRegion region);
        bool ContainsRegionWithName(string regionName);
    }

    /// <summary>A region's views, told of each change.</summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; }
        IRegionManager RegionManager { get; set; }
        IViewsCollection Views { get; }
        IViewsCollection ActiveViews { get; }
        IRegionManager Add(object view);
        void Remove(object view);
        void Activate(object view);
    }

    public class RegionManager : IRegionManager
    {
        private readonly RegionCollection _regions;

        public RegionManager() => _regions = new RegionCollection(this);

        public IRegionCollection Regions => _regions;

        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            // Prism does not create a region here. It keeps the delegate in its view registry and
            // calls it only when a region with that name is created. This stub creates the region
            // itself if none has the name, then calls the delegate at once and adds its view.
            if (!_regions.ContainsRegionWithName(regionName))
                _regions.Add(new Region { Name = regionName });
            _regions[regionName].Add(getContentDelegate());
            return this;
        }

        public IRegionManager AddToRegion(string regionName, object view)
        {
            // Prism throws for a region that does not exist.
            Regions[regionName].Add(view);
            return this;
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly RegionManager _manager;
            private readonly List<IRegion> _regions = new List<IRegion>();

            public RegionCollection(RegionManager manager) => _manager = manager;

            public IRegion this[string regionName]
                => _regions.FirstOrDefault(r => r.Name == regionName)
                   ?? throw new KeyNotFoundException($"The region manager does not contain the {regionName} region.");

            public void Add(IRegion region)
            {
                if (ContainsRegionWithName(region.Name))
                    throw new ArgumentException($"Region with name '{region.Name}' already exists.", nameof(region));
                region.RegionManager = _manager;
                _regions.Add(region);
            }

            public bool ContainsRegionWithName(string regionName) => _regions.Any(r => r.Name == regionName);

            public IEnumerator<IRegion> GetEnumerator() => _regions.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public class Region : IRegion
    {
        private readonly ViewsCollection _views = new ViewsCollection();
        private readonly ViewsCollection _active = new ViewsCollection();

        /// <summary>
        /// Prism's Region throws InvalidOperationException when a name that is already set is
        /// changed. This stub accepts any new name, even after the region has joined a collection.
        /// </summary>
        public string Name { get; set; }
        public IRegionManager RegionManager { get; set; }
        public IViewsCollection Views => _views;
        public IViewsCollection ActiveViews => _active;

        public IRegionManager Add(object view)
        {
            if (_views.Contains(view))
                throw new InvalidOperationException("The view already exists in the region.");
            _views.Add(view);
            // A view is shown (active) as soon as it is added, as in an items region.
            _active.Add(view);
            return RegionManager;
        }

        public void Remove(object view)
        {
            if (!_views.Remove(view))
                throw new ArgumentException("The view is not in the region.", nameof(view));
            _active.Remove(view);
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view))
                throw new ArgumentException("The view is not in the region.", nameof(view));
            if (!_active.Contains(view))
                _active.Add(view);
        }

        private sealed class ViewsCollection : ObservableCollection<object>, IViewsCollection
        {
        }
    }
}
