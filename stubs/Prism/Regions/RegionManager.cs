// Stand-in for Prism's Prism.Regions (Prism.Wpf; not served): named regions holding views, with the
// calls UI.WpfCore.Services.RegionManager makes. No XAML host: a region comes into being the first
// time a view is registered with it.
using System;
using System.Collections;
using System.Collections.Generic;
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
    }

    public interface IRegion
    {
        string Name { get; }
        IEnumerable<object> Views { get; }
        IEnumerable<object> ActiveViews { get; }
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
            var region = _regions.GetOrAdd(regionName);
            region.Add(getContentDelegate());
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
            private readonly List<Region> _regions = new List<Region>();

            public RegionCollection(RegionManager manager) => _manager = manager;

            public IRegion this[string regionName]
                => _regions.FirstOrDefault(r => r.Name == regionName)
                   ?? throw new KeyNotFoundException($"The region manager does not contain the {regionName} region.");

            public Region GetOrAdd(string regionName)
            {
                var region = _regions.FirstOrDefault(r => r.Name == regionName);
                if (region == null)
                    _regions.Add(region = new Region(regionName, _manager));
                return region;
            }

            public IEnumerator<IRegion> GetEnumerator() => _regions.Cast<IRegion>().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private sealed class Region : IRegion
        {
            private readonly RegionManager _manager;
            private readonly List<object> _views = new List<object>();
            private readonly List<object> _active = new List<object>();

            public Region(string name, RegionManager manager)
            {
                Name = name;
                _manager = manager;
            }

            public string Name { get; }
            public IEnumerable<object> Views => _views.ToList();
            public IEnumerable<object> ActiveViews => _active.ToList();

            public IRegionManager Add(object view)
            {
                if (_views.Contains(view))
                    throw new InvalidOperationException("The view already exists in the region.");
                _views.Add(view);
                // A view is shown (active) as soon as it is added, as in an items region.
                _active.Add(view);
                return _manager;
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
        }
    }
}
