/*
 * Offloads raw scan data from a set of cloud bundles and makes the affected scan buckets, scan
 * passes and nested bundles visible. Each bundle that returns a tracker is recorded together with
 * that tracker. Undo can then hide what was shown, restore every recorded bundle and force a dirt
 * sweep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Data.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Pairs a bundle with the tracker returned by its OffloadRawScanData call, which
    /// UndoOffloadRawScanData needs later.
    /// </summary>
    public class CloudBundlePriorState
    {
        public CloudBundle cloudBundle;
        public CloudBundle.OffloadScanPassesTracker offloadTracker;
    }

    public class OffloadRawScanDataCommand : CommandBase
    {
        private readonly List<CloudBundle> _cloudBundles;
        private SetVisibilityCommand _showRawBucketsCmd;
        private readonly List<CloudBundlePriorState> cloudBundleStates = new List<CloudBundlePriorState>(); 

        public OffloadRawScanDataCommand(Interfaces.Data.IFacade facade, List<CloudBundle> cloudBundles)
            : base(facade)
        {
            _cloudBundles = cloudBundles;
        }

        public override async Task Do()
        {
            var bucketsAndNestedBundles = new List<Toy>();
            foreach (var c in _cloudBundles)
            {
                var cbs = new CloudBundlePriorState { cloudBundle = c, offloadTracker = c.OffloadRawScanData() };
                // A null tracker leaves the bundle out of both the undo list and the visibility
                // change.
                if (cbs.offloadTracker != null)
                {
                    cloudBundleStates.Add(cbs);
                    bucketsAndNestedBundles.AddRange(c.GetScanBucketsScanPassesAndNestedBundles());
                }
            }
            if (bucketsAndNestedBundles.Any())
            {
                _showRawBucketsCmd = new SetVisibilityCommand(Facade, bucketsAndNestedBundles, Interfaces.Data.VisibilityState.Visible);
                await DoNestedCommand(_showRawBucketsCmd);
            }
            else
            {
                // No bundle produced anything to show, so the command reports failure. The dirt
                // sweep below is still requested.
                LastException = new CommandFailureException(Strings.No_raw_data_found_to_offload);
                LastResult = false;
            }
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            if (!cloudBundleStates.Any())
                return;

            // The visibility change is undone before the bundles are restored, which reverses the
            // order used in Do.
            await _showRawBucketsCmd.Undo();
            foreach (var cbs in cloudBundleStates)
            {
                cbs.cloudBundle.UndoOffloadRawScanData(cbs.offloadTracker);
            }
            await Facade.DemandDirtSweep();
        }

        public override string Description
        {
            get { return Strings.Offload_Raw_Scan_Data; }
            set { }
        }
    }
}
