using System.Collections.Generic;
using System.Collections.Concurrent; 

using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Provides the 'ComputeByOnlyTransformingIfPossible` method to IComputable object  
    /// (Toys / Things) so instances can do an optimized compute call instead of 
    /// recalculation of a full compute traversal in a Building.    
    /// </summary>
    public interface IComputableTransformable : IComputable, IDirtManagement
    {
        /// <summary>
        /// Applies a spawned change by transforming cached results where possible and returns the
        /// things it touched; any further changes it causes are added to the given list.
        /// </summary>
        List<Thing> ComputeByOnlyTransformingIfPossible(SpawnedChange spawn, IList<SpawnedChange> additionalSpawnedChanges);
    }
}
