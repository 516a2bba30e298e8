using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Creates a cloud bundle and, by default, play measurement targets for its clipping plane and
    /// the bundle itself.
    /// </summary>
    public class CreateCloudBundleCommand : CommandWithToyResult<CloudBundle>
    {
        private Cubby _parentCubby;
        private readonly bool _setMeasurementTarget;


        /// <summary>
        /// Name of the cloud bundle.
        /// </summary>
        public string CustomName { get; set; }

        public CreateCloudBundleCommand(IFacade facade, Cubby parentCubby = null, bool setMeasurementTarget = true) : base(facade)
        {
            _parentCubby = parentCubby;
            _setMeasurementTarget = setMeasurementTarget;
        }

        /// <inheritdoc />
        public override async Task Do()
        {
            if (_parentCubby == null)
            {
                // A null parent defaults to the building root; the field is overwritten, so Redo
                // keeps the same parent.
                _parentCubby = Building.Root;
            }
            Cubby addCloudBundle = await AddCloudBundle();
            // Only the bundle is registered for undo here; the play targets are added as nested
            // commands.
            AddToUndo(addCloudBundle);

            if (_setMeasurementTarget)
            {
                // Only the first plane construction in the clipping-plane bucket is used; if the
                // bucket or plane is missing, no targets are added.
                Construction clippingPlane = ((CloudBundle) addCloudBundle.GetToy()).GetClippingPlaneBucket()?.GetSpecificDescendentToys<Construction>()?.FirstOrDefault(c => c.Behavior is PlaneBehavior);
                if (clippingPlane != null)
                {
                    // Waits until the clipping plane has a view model, since the play target is
                    // built from the wrapped toy.
                    IToyViewModel liveInstrument = Facade.WaitForToyToBeWrapped(clippingPlane);
                    // Add a play measurement target for the clipping plane
                    AddPlayMeasurementTargetCommand addPlayMeasurementTargetCommandfirstRay = new AddPlayMeasurementTargetCommand(Facade, (IMeasurementTarget)liveInstrument.GetToy());
                    await DoNestedCommand(addPlayMeasurementTargetCommandfirstRay);

                    // Add a play measurement target for the new cloud bundle
                    AddPlayMeasurementTargetCommand addPlayMeasurementTargetCommandPoint = new AddPlayMeasurementTargetCommand(Facade, (CloudBundle)addCloudBundle.GetToy());
                    // The clipping-plane target is added first, so it precedes the bundle's
                    // target.
                    await DoNestedCommand(addPlayMeasurementTargetCommandPoint);

                    // Set the first one as the active play toy, so it's highlighted in the play toy data panel and fit plane is the active drawer
                    SetActivePlayToyCommand setActivePlayToy = new SetActivePlayToyCommand(Facade, addPlayMeasurementTargetCommandfirstRay.NewToy);
                    // The clipping-plane target, not the bundle target, becomes the active play
                    // toy and drawer.
                    await DoNestedCommand(setActivePlayToy);
                }
            }
            RequestDirtSweep();
        }

        /// <inheritdoc />
        public override string Description { get => Strings.Create_Point_Cloud; set { } }

        private async Task<Cubby> AddCloudBundle()
        {
            Cubby newCubby = Building.AddCloudBundle(_parentCubby, CustomName ?? Strings.Cloud1, true, true);

            // Set the voxel settings of the new cloud bundle from the application settings
            CloudBundle paintBundle = (CloudBundle) newCubby.GetToy();
            // Voxel settings are copied once at creation; later changes to application settings do
            // not affect this bundle.
            paintBundle.VoxelCloudVoxelSize = OverwriteSettingsProfile<ApplicationSettings>.Instance.VoxelSize;
            paintBundle.CreateVoxelizedCloud = OverwriteSettingsProfile<ApplicationSettings>.Instance.VoxelizeNewClouds;

            string featureKey =  Analytics?.GetFeatureAnalyticsKey("CloudFeature");
            SignalAnalytics(featureKey);

            return newCubby;
        }
    }
}
