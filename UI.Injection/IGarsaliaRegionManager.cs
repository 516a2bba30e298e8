/*
 * Declares how views are placed into named regions. Views are given either as ready objects or as
 * factories. Most changes return tasks the caller can await, and the current contents of each
 * region are read back by region name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UI.Injection
{
    /// <summary>Puts views into the named regions of the main window (UI.WpfCore.Services.RegionManager).</summary>
    public interface IGarsaliaRegionManager
    {
        Task RegisterWithRegion(string regionName, Func<object> view);
        Task EmptyAndAddToRegion(string regionName, Func<object> viewFunc);
        IReadOnlyDictionary<string, List<object>> ViewsInRegions { get; }
        Task AddToRegion(string regionName, object view, bool activate = true);
        void Activate(string regionName, object view);
        Task RemoveFromRegion(string regionName, object view);
        Task ClearRegion(string regionName);
    }
}
