namespace UI.WpfCore.Services
{
    using System;
    using System.Collections.Generic;
    using System.Composition;
    using System.Threading.Tasks;
    using System.Linq;

    using Prism.Regions;

    using UI.Injection;

    /// <summary>
    /// Garsalia implementation of <see cref="IGarsaliaRegionManager"/> based on Prism Regions.
    /// </summary>
    [Export(typeof(IGarsaliaRegionManager))]
    [Shared]
    internal class RegionManager : IGarsaliaRegionManager
    {
        [Import]
        private IDispatcher Dispatcher { get; set; }

        [Import]
        private IRegionManager Manager { get; set; }

        /// <summary>
        /// Register a view generation func to be run with a region defined in the GARSALIA application's xaml.
        /// </summary>
        /// <param name="regionName">The name of the defined region in the xaml.</param>
        /// <param name="view">Generates a view that will be always be inside the defined region.</param>
        /// <returns> An async Task that will register the view with the region.</returns>
        public async Task RegisterWithRegion(string regionName, Func<object> view)
        {
            // The lock only serialises registrations; the method contains no await, so it finishes
            // synchronously.
            lock (this)
                this.Manager.RegisterViewWithRegion(regionName, view);
        }

        /// <summary>
        /// Leaves the region holding only this view among its active views; other active views are
        /// removed and inactive views are not touched.
        /// </summary>
        public async Task EmptyAndAddToRegion(string regionName, Func<object> viewFunc)
        {
            await this.Dispatcher.BeginInvoke(() =>
            {
                // The factory runs once on the dispatcher, so the same instance is used for the
                // compare, for Add and for any later registration.
                var view = viewFunc.Invoke();
                lock (this)
                {
                    // Regions are copied into a list before the name check so the indexer is
                    // reached only for a region that exists.
                    if (this.Manager.Regions.ToList().Any(r => r.Name == regionName))
                    {
                        var region = this.Manager.Regions[regionName];

                        foreach (var uncheckedObject in region.ActiveViews.Where(v => v != view).ToList())
                            region.Remove(uncheckedObject);

                        if (!region.Views.Contains(view))
                            region.Add(view);
                        else if (!region.ActiveViews.Contains(view))
                            region.Activate(view);
                    }
                    else
                        this.Manager.RegisterViewWithRegion(regionName, () => view);
                }
            });
        }

        /// <summary>
        /// Returns all current views to region mapping, where the Key is the region name and the List<object> are the views in this region.
        /// </summary>
        public IReadOnlyDictionary<string, List<object>> ViewsInRegions
        {
            get
            {
                // The snapshot holds copied lists, so later region changes do not show up in it.
                lock (this)
                    return this.Manager.Regions.ToDictionary(r => r.Name, r => r.Views.ToList());
            }
        }

        /// <summary>
        /// Adds the specified view to the specified region that was registered with the Garsalia xaml. Views Must be instances not a generating func.
        /// </summary>
        /// <param name="regionName">The name of the region to add a view to. An async Task that will add the view to the region and activate it, if needed.</param>
        /// <param name="view">The view to be added. This must be an instance object.</param>
        /// <param name="activate">If the view is going to start visible in the region or not. Default is true. </param>
        public async Task AddToRegion(string regionName, object view, bool activate = true)
        {
            await this.Dispatcher.BeginInvoke(() =>
            {
                lock (this)
                {
                    if (this.Manager.Regions.ToList().Any(r => r.Name == regionName))
                    {
                        var region = this.Manager.Regions[regionName];

                        // Checking first avoids adding the same instance twice, which Prism
                        // rejects.
                        if (!this.Manager.Regions[regionName].Views.Contains(view))
                            this.Manager.AddToRegion(regionName, view);

                        if (activate)
                            region.Activate(view);
                    }
                    else
                        this.Manager.RegisterViewWithRegion(regionName, () => view);
                }
            });
        }

        /// <summary>
        /// Actives the specified view in the region, that has been added previously.
        /// </summary>
        /// <param name="regionName">The region in which the target view resides.</param>
        /// <param name="view">The instance view to target. </param>
        public void Activate(string regionName, object view)
        {
            lock (this)
            {
                // An unknown region name is ignored without an error.
                if (this.Manager.Regions.ToList().Any(r => r.Name == regionName))
                    this.Manager.Regions[regionName].Activate(view);
            }
        }

        /// <summary>
        /// Removes the specified view from the Region.
        /// </summary>
        /// <param name="regionName">The region the view is added to.</param>
        /// <param name="view">An instance view to be removed from the region.</param>
        public async Task RemoveFromRegion(string regionName, object view)
        {
            await this.Dispatcher.BeginInvoke(() =>
            {
                lock (this)
                {
                    // Removing is skipped when the region or the view is missing, so repeated
                    // calls are harmless.
                    if (this.Manager.Regions.ToList().Any(r => r.Name == regionName) &&
                        this.Manager.Regions[regionName].Views.Contains(view))
                        this.Manager.Regions[regionName].Remove(view);
                }
            });
        }

        /// <summary>
        /// Removes all views from a region.
        /// </summary>
        /// <param name="regionName">The region to remove from.</param>
        public async Task ClearRegion(string regionName)
        {
            await this.Dispatcher.BeginInvoke(() =>
            {
                lock (this)
                {
                    // Iterates over a copy because Remove changes the Views collection.
                    if (this.Manager.Regions.ToList().Any(r => r.Name == regionName))
                        foreach (var currentView in this.Manager.Regions[regionName].Views.ToList())
                            this.Manager.Regions[regionName].Remove(currentView);
                }
            });
        }
    }
}
