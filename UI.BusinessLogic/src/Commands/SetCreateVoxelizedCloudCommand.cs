/*
 * Applies the shared bundle-option toggle to each bundle's CreateVoxelizedCloud flag, so the base
 * class can skip unchanged bundles, delete the toys each change invalidates and restore old values
 * on undo through these two accessors.
 */
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetCreateVoxelizedCloudCommand : SetCloudOptionCommandBase
    {
        public SetCreateVoxelizedCloudCommand(IFacade facade, IEnumerable<CloudBundle> cloudBundles, bool newValue)
            : base(facade, cloudBundles, newValue)
        {
        }

        public override string Description
        {
            get { return Strings.SetCreateVoxelizedCloud; }
            // The setter discards its value, so the description always comes from the localized
            // string.
            set { }
        }

        protected override void SetOptionValue(CloudBundle cloudBundle, bool value)
        {
            cloudBundle.CreateVoxelizedCloud = value;
            // When the bundle is the current measurement target of the primary HUD, its
            // point-count UI is refreshed; without a HUD nothing is refreshed.
            var vm = Facade.InstManager.PrimaryHudModel?.MeasurementController;
            if (ReferenceEquals(cloudBundle, vm?.MeasurementTarget))
            {
                vm.UpdateUIForPointCountChange();    
            }
        }

        /// <summary>
        /// The base reads this to skip bundles already at the new value and to record old values
        /// for undo.
        /// </summary>
        protected override bool GetOptionValue(CloudBundle cloudBundle)
        {
            return cloudBundle.CreateVoxelizedCloud;
        }
    }
}
