using System;
namespace UI.BusinessLogic.Facade
{
    /// <summary>
    /// A bit set: values can be combined, and None asks for the default behaviour of recursing into
    /// groups.
    /// </summary>
    [Flags]
    public enum AmbiguityResolutionBehavior
    {
        /// <summary>
        /// How the Get@@@List Facade methods will handle selections that can result in multiple data types.  By default, traditional behavior is to recurse into groups.
        /// 
        /// </summary>
        None = 0,
        /// <summary>
        /// Assume you are asking for Constructions.  Stop recursion into containers when you find something to return.
        /// </summary>
        AssumeConstructions = 1,

        /// <summary>
        /// Return a Cadconstruction with a null reference if the Construction
        /// is not something that CAD can handle.  Adds the outputs to the list.
        /// </summary>
        ProvideConstructionAndOutputsAsOptions = 1 << 1,

        /// <summary>
        /// Return a Cadconstruction with a null reference if the Construction
        /// is not something that CAD can handle.  Adds the outputs ONLY to the list.
        /// </summary>
        ProvideConstructionOutputsOnlyAsOptions = 1 << 2,

        /// <summary>
        /// Return the point group instead of the actual things in it.
        /// </summary>
        AssumePointGroup = 1 << 3,

        /// <summary>
        /// Provide the point group and its children as options.
        /// </summary>
        ProvidePointGroupAndPointsAsOptions = 1 << 4,

        /// <summary>
        /// Return the cloud bundle instead of its constituent parts - cloud, voxel, strips, etc.
        /// </summary>
        AssumeCloudBundle = 1 << 5,

        /// <summary>
        /// Provide the cloud bundle as well as its public cloud children.
        /// </summary>
        ProvideCloudBundleAndCloudToysAsOptions =  1 << 6
    }
}
