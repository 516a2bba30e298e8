/*
 * Merges several cloud bundles into one new cloud bundle, created under ParentCubby or the root.
 * It gathers each source bundle's first holding cubby and moves or copies those cubbies into the
 * new bundle's scan bucket through a nested command. It then hides the cloud bundles now in that
 * bucket. The new bundle's voxel size comes from the sources' voxel sizes. Callers may set
 * ParentCubby and CombinedCloudName before Do, and the license check runs first, so nothing is
 * created when cloud operations are blocked.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CombineCloudBundlesCommand : CommandWithToyResult<CloudBundle>
    {
        public CombineCloudBundlesCommand(IFacade facade, IEnumerable<CloudBundle> cloudBundles)
            : base(facade)
        {
            SourceBundles = cloudBundles;
        }

        public IEnumerable<CloudBundle> SourceBundles { get; set; }
        public Cubby ParentCubby { get; set; }
        public string CombinedCloudName { get; set; }

        public override async Task Do()
        {
            // toll gate out cloud combining
            if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                throw new BusinessLogic.Base.CommandFailureException(Strings.License_does_not_include_cloud_operations);
            }
            // Without a CombinedCloudName, the name is the localized merged-cloud text with "1"
            // appended.
            var combinedCloudName = this.CombinedCloudName ?? (Strings.MergedCloud + "1");

            // Whether the new bundle voxelizes is read from the application settings profile at
            // the moment Do runs.
            var newCubby = this.Building.AddCloudBundle(ParentCubby ?? this.Building.Root, combinedCloudName, OverwriteSettingsProfile<ApplicationSettings>.Instance.VoxelizeNewClouds);
            AddToUndo(newCubby);
            var toy = (CloudBundle)newCubby.GetToy();
            var bucket = toy.GetScanBucket();
            var cubbiesToCut = new List<Cubby>();
            var bundleVoxelSizes = new List<double>();
            // Starts true and becomes false as soon as any source cubby's parent is not the
            // building's Top; this flag chooses between move and copy below.
            bool allInSameSpot = true;
            foreach (var bundle in SourceBundles)
            {
                // cut the cloud by immediate parent
                // keep where it is (temporary)
                var srcCubby = bundle.GetFirstHolderOfMe();
                if (srcCubby.Parent != this.Facade.Building.Top)
                    allInSameSpot = false;
                cubbiesToCut.Add(srcCubby);
                bundleVoxelSizes.Add(bundle.VoxelCloudVoxelSize);
            }
            //Set the new cloud bundle to always voxelize using the setting from the existing cloud bundles.
            var bundleVoxelSize = bundleVoxelSizes.MaxAbs();
            toy.VoxelCloudVoxelSize = bundleVoxelSize;

            ICommandBase cutCmd = null;
            // Cubbies are moved only when every source sits directly under Top; otherwise they are
            // copied and the originals stay in place. For example, two bundles both under Top are
            // moved, but if one of them sits in a group, both are copied.
            if (allInSameSpot)
                cutCmd = new MoveCommand(this.Facade, cubbiesToCut, bucket);
            else
                cutCmd = new CopyCommand(this.Facade, cubbiesToCut, bucket);

            await this.DoNestedCommand(cutCmd);

            // hide source bundles after move or copy
            await SetSourceBundleVisibility(false);

            RequestDirtSweep();
        }

        private async Task SetSourceBundleVisibility(bool show)
        {
            var visibility = show ? VisibilityState.Visible : VisibilityState.Hidden;
            // Picks the CloudBundle toys among the cubbies in the scan bucket of the bundle held
            // by FirstNewCubbyCreated. Children of other toy types are left untouched.
            var toysToModify = (FirstNewCubbyCreated.GetToy() as CloudBundle)?.GetScanBucket().Children
                .OfType<Cubby>()
                .Select(c => c.GetToy()).Where(t => t is CloudBundle);
            var command = new SetVisibilityCommand(Facade, toysToModify, visibility);
            await this.DoNestedCommand(command);
        }

        public override string Description
        {
            get { return Strings.Merge_Clouds; }
            set { }
        }
    }
}
