/*
 * Three prompt steps handle projection planes. SelectProjectionPlaneStep lets the user pick a
 * plane for a set of constructions, offering any plane except the one they share now. It then runs
 * SetProjectionPlaneCommand on the constructions not yet using that plane.
 * RemoveProjectionPlaneStep runs a supplied removal command when it begins, if a supplied
 * predicate says to. SelectProjectionPlaneSettingsStep edits the measurement manager's projection
 * settings: picking a plane sets Custom mode, and confirming with nothing picked sets Inherited
 * mode with the plane already held. Copies made by OnMakeCopy share the original's delegates or
 * manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectProjectionPlaneStep : SelectionStep
    {
        /// <summary>
        /// The delegate is invoked at every use, so the plane comparison and the command's targets
        /// reflect the constructions at that moment, not when the step was created.
        /// </summary>
        private readonly System.Func<List<Construction>> _toysFunc;
        /// <summary>
        /// Derived through Define from each construction's single input plane; a construction with
        /// no input plane contributes null through the null-conditional.
        /// </summary>
        private Toy ProjectionPlane => _toysFunc.Invoke().Define(t => t.GetSingleInputPlane()?.toy, false);

        public SelectProjectionPlaneStep(System.Func<List<Construction>> toysFunc) : base(() => Strings.Pick_a_Projection_Plane__Enter_for_None__)
        {
            _toysFunc = toysFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectProjectionPlaneStep(_toysFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            if (toyVmCandidate.GetToy() is PlaneToy plane)
            {
                // The plane already in use is rejected, so the user cannot pick it again; any
                // other PlaneToy is allowed.
                if (plane == ProjectionPlane)
                    return false;
                return true;
            }
            return false;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // IsSelectable admits only PlaneToy objects, so the first selected item can be cast
            // directly.
            var planeToy = (PlaneToy)((IToyViewModel)selectedObjects[0]).GetToy();

            // Constructions whose input plane is already the picked one are filtered out, so the
            // command gets only those that change. For example, with A on P1 and B on P2, picking
            // P2 passes only A.
            await new SetProjectionPlaneCommand(Facade, planeToy, _toysFunc.Invoke().Where(t => t.GetSingleInputPlane()?.toy != planeToy)).Run();
            return null;
        }
    }
    public class RemoveProjectionPlaneStep : PromptStepBase
    {
        private readonly System.Func<bool> _clearProjectionPlane;
        private readonly System.Func<ICommandBase> _removePlaneCommand;

        public RemoveProjectionPlaneStep(System.Func<bool> clearProjectionPlane, System.Func<ICommandBase> removePlaneCommand)
        {
            _clearProjectionPlane = clearProjectionPlane;
            _removePlaneCommand = removePlaneCommand;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new RemoveProjectionPlaneStep(_clearProjectionPlane, _removePlaneCommand);
        }

        protected override async Task OnBegin()
        {
            // The predicate is evaluated when the step begins, and the command factory is called
            // only when it returns true, so no command is built otherwise.
            if (_clearProjectionPlane.Invoke())
                await _removePlaneCommand.Invoke().Run();
        }
    }
    public class SelectProjectionPlaneSettingsStep : SelectionStep
    {
        private readonly IMeasurementManager _manager;
        /// <summary>
        /// Read through the manager each time, so it follows the settings as they change.
        /// </summary>
        private Toy ProjectionPlane => _manager.ProjectionSettings.ProjectionPlane;

        public SelectProjectionPlaneSettingsStep(IMeasurementManager manager) 
            : base(()=>Strings.Pick_a_Projection_Plane__Enter_for_None__)
        {
            _manager = manager;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectProjectionPlaneSettingsStep(_manager);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is PlaneToy))
                return false;

            if (toy == ProjectionPlane)
                return false;

            return true;
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // Enter with nothing picked switches the mode to Inherited and passes the plane
            // currently held in the settings.
            await  new SetProjectionModeSettingsCommand(Facade,ProjectionMode.Inherited,_manager.ProjectionSettings.ProjectionPlane, _manager.ProjectionSettings).Run();
            return null;
        }
        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var newPlane = (PlaneToy)((IToyViewModel)selectedObjects[0]).GetToy();
            // A picked plane switches the settings to Custom mode with that plane.
            await new SetProjectionModeSettingsCommand(Facade, ProjectionMode.Custom, newPlane, _manager.ProjectionSettings).Run();
            return null;
        }
    }
}
