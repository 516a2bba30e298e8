/*
 * Undoable command that sets the desired construction method on several constructions and keeps
 * each one's fit vector group setting in line with it through a nested
 * SetMakeFitVectorGroupCommand per construction. Every path writes the method through SetMethod,
 * which posts the change to the toy, then demands a dirt sweep, refreshes selection graphics and
 * requests another sweep.
 */
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.Commands
{
    public class SetConstructionMethodCommand : CommandBase
    {
        public List<Construction> Constructions { get; }
        private readonly ConstructionMethod _newMethod;
        private Dictionary<Construction, ConstructionMethod> _previousConstructionMethods;

        public SetConstructionMethodCommand(IFacade facade, IEnumerable<Construction> constructions, ConstructionMethod newMethod) : base(facade)
        {
            _newMethod = newMethod;
            Constructions = constructions.ToList();
        }

        private void SetMethod(Construction construction, ConstructionMethod method)
        {
            construction.Behavior.DesiredConstructionMethod = method;
            PostChangesToToy(construction);
        }

        public async override System.Threading.Tasks.Task Do()
        {
            await Facade.DemandDirtSweep();
            // Old methods are read from the actual behavior after a dirt sweep, while SetMethod
            // writes to Behavior; ToDictionary throws on a duplicate construction.
            _previousConstructionMethods = Constructions.ToDictionary(c => c, c => c.GetActualBehavior().DesiredConstructionMethod);
            var vectorGroupCreationValid = ConstructionHelper.IsVectorGroupCreationValid(_newMethod);
            foreach (var construction in Constructions)
            {
                SetMethod(construction, _newMethod);
                // The vector group flag is false whenever the new method doesn't allow vector
                // group creation, and otherwise keeps the construction's current
                // MakeVectorGroupForFit, read after the method was set.
                var command = new SetMakeFitVectorGroupCommand(Facade, construction.Yield(),
                    vectorGroupCreationValid && construction.GetActualBehavior().Settings.MakeVectorGroupForFit);
                await DoNestedCommand(command);
            }
            await Facade.DemandDirtSweep();
            Facade.SelectionManager.UpdateGraphicsForNewSelection();
            RequestDirtSweep();
        }

        public async override System.Threading.Tasks.Task Undo()
        {
            // Nested vector group commands are undone before the methods go back, reversing Do's
            // order; Redo sets the methods first and then redoes them.
            foreach (var cmd in _nestedCommands)
                await cmd.Undo();
            foreach (var kvp in _previousConstructionMethods)
                SetMethod(kvp.Key, kvp.Value);
            await Facade.DemandDirtSweep();
            Facade.SelectionManager.UpdateGraphicsForNewSelection();
            RequestDirtSweep();
        }

        public async override System.Threading.Tasks.Task Redo()
        {
            foreach (var kvp in _previousConstructionMethods)
                SetMethod(kvp.Key, _newMethod);
            foreach (var cmd in _nestedCommands)
                await cmd.Redo();
            await Facade.DemandDirtSweep();
            Facade.SelectionManager.UpdateGraphicsForNewSelection();
            RequestDirtSweep();
        }

        public override string Description { get; set; }
    }
}
