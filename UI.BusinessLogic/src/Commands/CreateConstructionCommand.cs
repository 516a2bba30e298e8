/*
 * Creates a construction with a given behavior under a parent cubby, using the root when none is
 * given, and can wire it into projection, input items and play measurement targets. Do first
 * signals analytics and may record the behavior as the instrument's last sticky feature. For
 * single-input planable behaviors it then picks a projection plane, either by creating a nested
 * plane construction or by reusing the measurement manager's current plane. After applying default
 * tolerances from application settings, it adds the construction and attaches the input plane or
 * input cubbies. It may then make a new plane the selected projection plane and add and activate a
 * play toy. AddToUndo is called only for the construction cubby, and the other steps run as nested
 * commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateConstructionCommand : CommandWithToyResult<Construction>
    {
        public int Index { get; set; } = -1;
        public Cubby ParentCubby { get; private set; }
        public List<Cubby> InputCubbies { get; }
        public ConstructionBehavior Behavior { get; }
        public bool SetMeasurementTarget { get; }
        private readonly string _customName;
        private readonly bool _setMeasurementTarget;
        private readonly bool _addPlayToy;
        private readonly bool _updateLastStickyFeature;

        public bool UseProjectionPlane { get; private set; }

        public string CustomName { get; }

        /// <inheritdoc />
        public override string Description { get => string.Format(Strings.Create__0_, Behavior.DescriptiveName); set { } }

        /// <summary>
        /// Working copy of the projection-plane flag; Do clears it for guide points, and the later
        /// projection-mode check at the end of Do reads the same field.
        /// </summary>
        private bool _useProjPlane;

        public CreateConstructionCommand(IFacade facade, ConstructionBehavior behavior, bool createPlayToy, Cubby parentCubby = null, List<Cubby> inputCubbies = null, 
            bool setMeasurementTarget = false, string useCustomName = null, bool useProjPlane = true, bool updateLastStickyFeature = true) : base(facade)
        {
            _useProjPlane = useProjPlane;
            _customName = useCustomName;
            ParentCubby = parentCubby;
            InputCubbies = inputCubbies;
            Behavior = behavior;
            _setMeasurementTarget = setMeasurementTarget;
            _addPlayToy = createPlayToy;
            _updateLastStickyFeature = updateLastStickyFeature;
        }

        /// <inheritdoc />
        public override async Task Do()
        {
            // Do analytics stuff:
            string  featureName= Behavior.GetType().Name;
            string featureKey = Analytics?.GetFeatureAnalyticsKey(featureName);
            SignalAnalytics(featureKey);
            // Default parent is root.
            if (ParentCubby == null)
            {
                Cubby cubby = Building.Root;
                ParentCubby = cubby;
            }
            // The primary HUD instrument's measurement controller is preferred; with no active
            // instrument, the facade's measurement manager supplies the projection settings used
            // below.
            IInstrumentToyViewModel activeInstrument = Facade.InstManager.PrimaryHudModel;
            IMeasurementManager measurementManager = activeInstrument?.MeasurementController ?? Facade.MeasurementManager;

            // The last sticky feature is updated only when an instrument is active and the
            // behavior is sticky; the nested projection-plane creation passes false here so it
            // does not overwrite that record.
            if (_updateLastStickyFeature && activeInstrument!=null && ConstructionHelper.IsStickyBehavior(Behavior))
            {
                var instrument = activeInstrument.Toy;
                await DoNestedCommand(new SetLastStickyThingCommand(Facade, instrument, Behavior));
            }

            PlaneToy inputPlane = null;
            IMeasurementTarget actualMeasurementTargetToSet = null;

            // Guide points never use a projection plane, whatever the constructor argument was.
            if (Behavior is GuidePointBehavior)
            {
                _useProjPlane = false;
            }

            // Should we use a projection plane?
            if (_useProjPlane && Behavior is ISingleInputPlanable)
            {
                // Do nothing if there are input cubbies because the projection plane will be the input cubby's value
                if (InputCubbies == null || !InputCubbies.Any())
                {
                    // Determine which projection plane is to be used
                    if (measurementManager.ProjectionSettings.SelectedProjectionMode == ProjectionMode.PreviousView)
                    {
                        // The nested plane is created with useProjPlane false, so it skips this
                        // block and the projection-mode step and cannot recurse; it then replaces
                        // the new construction as the measurement target.
                        CreateConstructionCommand ProjectionPlaneCreatedCommand = new CreateConstructionCommand(Facade, new PlaneBehavior(), createPlayToy: true, ParentCubby, setMeasurementTarget: false, useCustomName: Strings.ProjectionPlane + "1", useProjPlane: false, updateLastStickyFeature:false);
                        await DoNestedCommand(ProjectionPlaneCreatedCommand);
                        actualMeasurementTargetToSet = (Construction)ProjectionPlaneCreatedCommand.FirstNewCubbyCreated.GetToy();
                        inputPlane = (PlaneToy)((Construction)actualMeasurementTargetToSet).GetActual();

                        // There's no action needed in order to undo a construction, because
                        // the ProjectionPlaneCreatedCommand is executed within a nested command.
                        // Those do not register their individual undos and are recorded but not
                        // undone, only redone.  This is generalized behavior, not specific
                        // to this particular code path.
                    }
                    else if (measurementManager.ProjectionSettings.ProjectionPlane != null)
                    {
                        // Otherwise the manager's current projection plane is reused; if there is
                        // none, no input plane is set.
                        inputPlane = measurementManager.ProjectionSettings.ProjectionPlane;
                    }
                }
            }
            
            // The tolerances come from application settings and are applied to the behavior before
            // it is handed to AddConstruction.
            Behavior.SetDefaultTolerances(OverwriteSettingsProfile<ApplicationSettings>.Instance.CriteriaToleranceLength,
                OverwriteSettingsProfile<ApplicationSettings>.Instance.CriteriaToleranceAngle,
                OverwriteSettingsProfile<ApplicationSettings>.Instance.FeatureFitTolerance,
                OverwriteSettingsProfile<ApplicationSettings>.Instance.CloudFeatureExtractionTolerance);

            // Without a custom name, the default name is the behavior's descriptive name followed
            // by 1, and checkNameUniquenessAndAugment asks Building to make that name unique if it
            // is already taken.
            Cubby addConstruction =  Building.AddConstruction(ParentCubby, _customName ?? Behavior.DescriptiveName + "1", Behavior, index: Index, checkNameUniquenessAndAugment: true);
            AddToUndo(addConstruction);   //Undo should only go one level deep (to clear Construction)
            Construction newConstruction = (Construction) addConstruction.GetToy();

            // If a projection plane was created above, it stays the target; otherwise the new
            // construction becomes the target.
            if (actualMeasurementTargetToSet == null)
            {
                actualMeasurementTargetToSet = newConstruction;
            }

            if (inputPlane != null)
            {
                newConstruction.SetSingleInputPlane(inputPlane);
            }

            // Input cubbies are put into the construction after any input plane has been set; when
            // input cubbies exist, the projection block above has already left inputPlane null.
            if (InputCubbies != null && InputCubbies.Any())
            {
                await ConstructionHelper.PutSelectedItemsInNewConstructionIfApplicable(InputCubbies, newConstruction, Facade);
            }

            // A newly created plane becomes the selected projection plane through a nested
            // command, but only when that mode is active and the projection flag survived the
            // checks above.
            if (_useProjPlane && measurementManager.ProjectionSettings.SelectedProjectionMode == ProjectionMode.SelectedPlane && Behavior is PlaneBehavior)
            {
                PlaneToy projPlane = (PlaneToy)newConstruction.GetActual();

                SetProjectionModeSettingsCommand setProjMode = new SetProjectionModeSettingsCommand(Facade, ProjectionMode.SelectedPlane, projPlane, measurementManager.ProjectionSettings);
                await DoNestedCommand(setProjMode);
            }

            if (_addPlayToy)
            {
                // Add play toy, add with no index for instruments without their own play toy buckets
                AddPlayMeasurementTargetCommand addPlayMeasurementTargetCommand = new AddPlayMeasurementTargetCommand(Facade, newConstruction);
                await DoNestedCommand(addPlayMeasurementTargetCommand);

                // The next play toy is activated only when a target was requested, there are no
                // input cubbies and an instrument is live; if a projection plane was created, its
                // data is looked up rather than that of the new construction.
                if(_setMeasurementTarget && (InputCubbies == null || InputCubbies.Count==0))
                {
                    if(activeInstrument?.LiveInstrument != null)
                    {
                        PlayToy nextPlay = Facade.PlayToysManager.GetNextPlayToyForData(actualMeasurementTargetToSet as MetrologyBuildingToy);
                        SetActivePlayToyCommand setActivePlayToy = new SetActivePlayToyCommand(Facade, nextPlay);
                        await DoNestedCommand(setActivePlayToy);
                    }
                }
            }

            RequestDirtSweep();
        }
    }
}
