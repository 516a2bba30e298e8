using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.Localization;
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Commands
{
    public class OffloadRawScanDataUserAction : UserAction
    {
        protected override async Task OnExecute()
        {
            var cmd = new OffloadRawScanDataCommand(Facade, GetCloudBundles);
            await cmd.Run();
        }

        protected override bool OnCanExecute()
        {
            return CanExecute(GetCloudBundles);
        }

        /// <summary>
        /// Offloading is offered only when every bundle qualifies; one failing bundle disables the
        /// whole action, and an empty selection disables it too.
        /// </summary>
        static private bool CanExecute(IReadOnlyCollection<CloudBundle> cloudBundles)
        {
            if (!cloudBundles.Any())
                return false;

            // all cloud bundles must have a voxelized cloud
            if (cloudBundles.Any(c => c.GetVoxelReducedCloud() == null))
                return false;

            // all cloud bundles should be in "always make voxelized cloud" mode
            if (cloudBundles.Any(c => c.CreateVoxelizedCloud == false))
                return false;

            // every cloud bundle should have at least one scan pass
            if (cloudBundles.Any(c => c.GetRawScanPasses(false).Count < 1))
                return false;

            return true;
        }

        /// <summary>
        /// A fresh list is built from the context toys on every access, so each call reflects the
        /// current context.
        /// </summary>
        List<CloudBundle> GetCloudBundles => ContextToys.OfType<CloudBundle>().ToList();

        public override string MenuTitle => UI.Localization.Strings.Offload_Raw_Scan_Data;

        /// <summary>
        /// Priority counts down from Int32.MaxValue to place this entry among the other menu
        /// actions.
        /// </summary>
        public override int Priority => Int32.MaxValue - 40;
    }
}
