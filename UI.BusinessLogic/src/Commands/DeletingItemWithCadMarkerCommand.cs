using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Before deletion, removes the temporary CAD marker targets of the given construction view
    /// models. Undo adds them back from the pairs captured in Do.
    /// </summary>
    public class DeletingItemWithCadMarkerCommand : CommandBase
    {
        private List<LocationOnCADMarker> _items;
        public IEnumerable<IToyViewModel> ToysToBeDeleted { get; }
        
        public DeletingItemWithCadMarkerCommand(IFacade facade, IEnumerable<IToyViewModel> toysToBeDeleted)
            : base(facade)
        {
            ToysToBeDeleted = toysToBeDeleted;
        }

        public override async Task Do()
        {
            // Only construction view models with a temporary CAD marker count. Distinct drops a
            // view model listed twice.
            var vms = ToysToBeDeleted
                .OfType<IConstructionToyVmBase>()
                .Where(vm => vm.TemporaryCadMarker != null)
                .Distinct();

            // Every marker is kept, also when two distinct view models return the same toy. The
            // list is rebuilt on every Do.
            _items = vms.Select(c => c.TemporaryCadMarker).Distinct().ToList();
            foreach (var cadMarker in _items)
            {
                Facade.CadHelper.RemoveTarget(cadMarker.CadInfo.ComponentInfo);
            }
        }

        /// <summary>
        /// Relies on Do having run first, because _items is only assigned there.
        /// </summary>
        public override async Task Undo()
        {
            foreach (var cadMarker in _items)
            {
                Facade.CadHelper.AddTargetToCad(cadMarker);
            }
        }

        public override string Description { get; set; }
    }
}
