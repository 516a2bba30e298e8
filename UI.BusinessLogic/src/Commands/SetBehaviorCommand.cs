/*
 * Changes a construction's behavior through a nested bake command. When the current behavior is a
 * plane, Do first removes the plane's role as a projection plane for other constructions and
 * measurement controllers. Nested commands are stored in fields as Do creates them, and Undo and
 * Redo replay only those that exist. Do also captures the construction's tolerance, so Undo can
 * restore it when default tolerances were applied.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Data.Framework;
using _Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetBehaviorCommand : CommandBase
    {
        private readonly bool _setDefaultTolerances;
        private readonly ConstructionBehavior _newBehavior;
        private BakeBehaviorCommand _bakeBehaviorCmd;
        private SetProjectionPlaneCommand _setProjectionPlane;
        private List<SetProjectionModeSettingsCommand> _setProjectionSettings;
        private DeletingReferencedProjectionPlane _deletingReferencedProjectionPlane;
        private SetMaxErrorOutOfToleranceCommand _setToleranceCmd;
        private ToleranceDouble _previousTolerance;

        public Construction Construction { get; }

        public SetBehaviorCommand(IFacade facade, Construction construction, ConstructionBehavior newBehavior, bool setDefaultTolerances = true) : base(facade)
        {
            _setDefaultTolerances = setDefaultTolerances;
            Construction = construction;
            // Only the type of the passed behavior is kept. A fresh instance is made with its
            // parameterless constructor, so settings on the argument are not carried over, and a
            // type without such a constructor throws here.
            _newBehavior = System.Activator.CreateInstance(newBehavior.GetType()) as ConstructionBehavior;
        }

        public override async Task Do()
        {
            var itor = (IHaveLinearToleranceValue)Facade.WaitForToyToBeWrapped(Construction);
            // The tolerance is copied before any change, so later edits do not alter the stored
            // value. This copy is what Undo hands to the tolerance command.
            _previousTolerance = itor.GetToleranceDouble.MakeCopy();


            // The test is on the behavior in place at Do time, not the new one, so projection
            // cleanup only runs when leaving a plane behavior.
            if (Construction.Behavior as PlaneBehavior != null)
            {
                _setProjectionSettings = new List<SetProjectionModeSettingsCommand>();

                // A dirt sweep is awaited here, before the planes and their users are read.
                await Facade.DemandDirtSweep();

                var planes = new List<PlaneToy>();
                // The actual and the nominal are each collected only when they are planes. Either
                // may be absent, giving zero, one or two planes.
                var inp = Construction.GetActual() as PlaneToy;
                if (inp != null)
                {
                    planes.Add(inp);
                }
                var output = Construction.GetNominal() as PlaneToy;
                if (output != null)
                {
                    planes.Add(output);
                }

                // SelectMany joins the users of both planes, so a construction that uses both can
                // appear twice in this list.
                var constructionsUsingPlane = planes.SelectMany(c => Facade.Building.GetConstructionsWhoUseThisProjectionPlane(c)).ToList();

                if (constructionsUsingPlane.Any())
                {
                    // When constructions project onto these planes, the deletion command runs
                    // first. The controllers' projection mode settings are changed next, and
                    // finally a projection-plane command over those constructions runs with the
                    // same mappings.
                    _deletingReferencedProjectionPlane = new DeletingReferencedProjectionPlane(Facade, new List<Toy>(planes));
                    await DoNestedCommand(_deletingReferencedProjectionPlane);

                    var projectionPlaneMapping = ProjectionPlaneMapping.GetProjectionPlaneMappings(constructionsUsingPlane);

                    // Each user's single input plane is taken, or null when it has none. This list
                    // is what the controllers' projection planes are matched against.
                    var projectionPlanes = constructionsUsingPlane.Select(c => c.GetSingleInputPlane()?.toy).ToList();

                    SetProjectionSettings(projectionPlanes, projectionPlaneMapping);

                    foreach (var s in _setProjectionSettings)
                    {
                        await DoNestedCommand(s);
                    }

                    _setProjectionPlane = new SetProjectionPlaneCommand(Facade, null, constructionsUsingPlane)
                    {
                        ProjectionPlaneMappings = projectionPlaneMapping
                    };
                    await DoNestedCommand(_setProjectionPlane);

                    RequestDirtSweep();
                }
                else
                {
                    // project measurements
                    var projectionPlaneMapping = PlaneMapping.GetProjectionPlaneMappings(planes.Select(t => t.GetFirstTypeInPathsToRoot<Construction>()).Where(c => c != null));
                    // With no users, only controllers projecting onto these planes are updated.
                    // The mappings come from each plane's nearest construction ancestor, and
                    // planes without one are dropped.
                    SetProjectionSettings(new List<Toy>(planes), projectionPlaneMapping);

                    foreach (var s in _setProjectionSettings)
                    {
                        await DoNestedCommand(s);
                    }
                    RequestDirtSweep();
                }
            }

            _bakeBehaviorCmd = new BakeBehaviorCommand(Facade, Construction, _newBehavior);
            // The bake runs whether or not the old behavior was a plane. It is kept because Undo
            // and Redo call it directly.
            await DoNestedCommand(_bakeBehaviorCmd);

            if (_setDefaultTolerances)
            {
                // Defaults are written to the new behavior instance only after baking. Undo
                // restores the captured tolerance whenever this flag is set.
                _newBehavior.SetDefaultTolerances(
                    OverwriteSettingsProfile<ApplicationSettings>.Instance.CriteriaToleranceLength,
                    OverwriteSettingsProfile<ApplicationSettings>.Instance.CriteriaToleranceAngle,
                    OverwriteSettingsProfile<ApplicationSettings>.Instance.FeatureFitTolerance,
                    OverwriteSettingsProfile<ApplicationSettings>.Instance.CloudFeatureExtractionTolerance
                    );
            }

            Facade.InstManager.OnMeasurementLimitChanged(Construction);
        }

        public override async Task Undo()
        {
            if (_setDefaultTolerances)
            {
                // The first Undo creates and runs a tolerance command carrying the saved
                // tolerance. Later Undos redo that same command, and Redo undoes it, so one
                // command object is reused across cycles.
                if (_setToleranceCmd == null)
                {
                    var tovm = (GeometryConstructionToyViewModel)Facade.WaitForToyToBeWrapped(Construction);
                    _setToleranceCmd = await DoNestedCommand(new SetMaxErrorOutOfToleranceCommand(Facade, new Bindables.EditToleranceHelper(tovm), _previousTolerance, true));
                }
                else
                {
                    await _setToleranceCmd.Redo();
                }
            }
            // Undo goes tolerance, bake, projection settings, projection plane, then deletion.
            // Redo below uses projection plane, settings, bake, tolerance, deletion, which is not
            // simply the reverse.
            await _bakeBehaviorCmd.Undo();

            // The list stays null when the old behavior was not a plane, so it is checked before
            // looping.
            if (_setProjectionSettings.NotNullAndNotEmpty())
            {
                foreach (var s in _setProjectionSettings)
                {
                    await s.Undo();
                }
            }
            if (_setProjectionPlane != null)
            {
                await _setProjectionPlane.Undo();
            }
            if (_deletingReferencedProjectionPlane != null)
            {
                await _deletingReferencedProjectionPlane.Undo();
            }

            Facade.InstManager.OnMeasurementLimitChanged(Construction);
            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            if (_setProjectionPlane != null)
            {
                await _setProjectionPlane.Redo();
            }
            if (_setProjectionSettings.NotNullAndNotEmpty())
            {
                // Each redo is awaited in turn, so these redos are sequenced before the
                // following bake.
                foreach (var cmd in _setProjectionSettings)
                {
                    await cmd.Redo();
                }
            }
            await _bakeBehaviorCmd.Redo();
            if (_setToleranceCmd != null)
            {
                await _setToleranceCmd.Undo();
            }
            if (_deletingReferencedProjectionPlane != null)
            {
                await _deletingReferencedProjectionPlane.Redo();
            }
            Facade.InstManager.OnMeasurementLimitChanged(Construction);
            RequestDirtSweep();
        }

        /// <summary>
        /// Collects measurement managers from all instrument view models, plus the projection plane
        /// selector's data context if it is not already in the list. A settings command is queued
        /// for each manager whose projection plane is in the given list, keeping that manager's
        /// current mode and carrying the mappings. It appends to the list field, which must be
        /// created before the call, as Do does.
        /// </summary>
        private void SetProjectionSettings(List<Toy> planes, List<IMapProjectionPlane> projectionPlaneMapping)
        {
            var projectableMeasurementControllers = Facade.AllToyViewModelsOfType<IInstrumentToyViewModel>().Select(i => i.MeasurementController).OfType<IMeasurementManager>().ToList();
            if (!projectableMeasurementControllers.Contains(Facade.ProjectionPlaneSelector.DataContext))
            {
                projectableMeasurementControllers.Add(Facade.ProjectionPlaneSelector.DataContext);
            }
            foreach (var t in projectableMeasurementControllers)
            {
                if (planes.Contains(t.ProjectionSettings.ProjectionPlane))
                {
                    var mode = t.ProjectionSettings.SelectedProjectionMode;
                    var projectionModeSettingsCommand = new SetProjectionModeSettingsCommand(Facade, mode, null, t.ProjectionSettings);
                    projectionModeSettingsCommand.ProjectionPlaneMappings = projectionPlaneMapping;
                    _setProjectionSettings.Add(projectionModeSettingsCommand);
                }
            }
        }

        public override string Description
        {
            // The description is built from the new behavior's name, and the setter discards any
            // value assigned.
            get { return string.Format(_Strings.Change_Feature_to__0_, _newBehavior.DescriptiveName); }
            set {}
        }
    }
}
