/*
 * Replaces a construction's behavior as one undoable command. Do first awaits a dirt sweep from
 * the facade and records the old behavior. When the new behavior is not ISingleInputPlanable, it
 * deletes any existing single input plane through a nested DeleteCommand. It then assigns the new
 * behavior and posts the change. If the construction has a view model that the user never renamed,
 * a nested RenameToyCommand names it after the behavior. Undo reverses these steps in the opposite
 * order, using the fields Do filled in.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using System.Threading.Tasks;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class BakeBehaviorCommand : CommandBase
    {
        private readonly Construction _construction;
        private readonly ConstructionBehavior _newBehavior;
        /// <summary>
        /// Set only in Do; Undo restores whatever this holds.
        /// </summary>
        private ConstructionBehavior _oldBehavior;
        /// <summary>
        /// These stay null unless Do ran the matching nested step, and Undo checks them for null to
        /// know which steps to reverse.
        /// </summary>
        private DeleteCommand _deleteExistingProjectionPlaneCmd;
        private RenameToyCommand _renameCommand;

        public BakeBehaviorCommand(IFacade facade, Construction construction, ConstructionBehavior newBehavior) : base(facade)
        {
            _construction = construction;
            _newBehavior = newBehavior;
        }

        public override async Task Do()
        {
            await this.Facade.DemandDirtSweep();
            
            _oldBehavior = _construction.Behavior;

            //if the new behavior is not a single input plane
            if (!(_newBehavior is ISingleInputPlanable))
            {
                //if an input plane currently exists in the construction
                var plane = _construction.GetSingleInputPlane();
                if (plane != null)
                {
                    //delete it as a nested command
                    _deleteExistingProjectionPlaneCmd = new DeleteCommand(this.Facade, plane.cubby.Yield(), DeletionMode.Default);
                    await DoNestedCommand(_deleteExistingProjectionPlaneCmd);
                }
            }

            _construction.Behavior = _newBehavior;
            PostChangesToToy(_construction);

            //if the construction has not had its name changed by the user
            var vm = this.Facade.ViewModelForToy(_construction);
            if (vm != null && !vm.NameChangedByUser)
            {
                // A DescriptiveName of Plane gives the name Plane1.
                _renameCommand = new RenameToyCommand(this.Facade, _construction, $"{_newBehavior.DescriptiveName}1", false, true);
                await DoNestedCommand(_renameCommand);
            }
        }

        public override async Task Undo()
        {
            if (_renameCommand != null)
            {
                await _renameCommand.Undo();
            }

            // Restored after the rename is undone and before the plane is brought back, the
            // reverse of Do's order.
            _construction.Behavior = _oldBehavior;
            PostChangesToToy(_construction);

            if (_deleteExistingProjectionPlaneCmd != null)
            {
                await _deleteExistingProjectionPlaneCmd.Undo();
            }
        }
        
        public override string Description
        {
            get => Strings.Bake_Feature_Behavior;
            // Assignments are discarded, and the text always comes from the localized resource.
            set {}
        }

    }
}
