/*
 * Sets the draw-direction flag on the view models of a group of toys. Only toys whose flag differs
 * from the target are flipped. Do decides which toys to flip and records them. Undo and Redo flip
 * the same recorded toys again, so each pair of flips returns a toy to its earlier state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawDirectionCommand : CommandBase
    {
        private readonly bool _newVal;
        private List<Toy> Toys { get; }

        private readonly List<Toy> _changedToys = new List<Toy>();

        public override string Description { get; set; } = Strings.ToggleDrawDirection;

        public SetDrawDirectionCommand(IFacade facade, IEnumerable<Toy> toys, bool newVal) : base(facade)
        {
            Toys = toys.ToList();
            _newVal = newVal;
        }

        public override async Task Do()
        {
            // Every toy must have a directional view model. If any does not, Do sets LastResult to
            // false and changes nothing.
            var viewModels = Toys.Select(t => Facade.ViewModelForToy(t)).ToList().Where(vm => vm is IDirectionalToyViewModel).Cast<IDirectionalToyViewModel>().ToList();
            if(viewModels.Count < Toys.Count)
            {
                LastResult = false;
                return;
            }
            foreach (var vm in viewModels)
            {
                // Example: with a target of true and flags true, false, true, only the second toy
                // is recorded, and one flip makes all three true.
                if (vm.DrawDirection != _newVal)
                {
                    var toy = vm.GetToy();
                    _changedToys.Add(toy);
                }
            }
            ToggleDrawDirection();
        }

        public override async Task Undo()
        {
            ToggleDrawDirection();
        }

        public override async Task Redo()
        {
            ToggleDrawDirection();
        }

        private void ToggleDrawDirection()
        {
            foreach (var toy in _changedToys)
            {
                // The view model is fetched again on each flip through WaitForToyToBeWrapped. Toys
                // without one are skipped.
                var vm = (IDirectionalToyViewModel)Facade.WaitForToyToBeWrapped(toy);
                if (vm != null)
                {
                    vm.DrawDirection = !vm.DrawDirection;
                    Building.OnToyCosmeticChange(toy);
                }
            }
        }
    }
}
