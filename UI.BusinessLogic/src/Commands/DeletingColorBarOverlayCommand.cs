/*
 * Removes the given toys from color bar overlays and can put them back. Do records which overlays
 * lost which toys, and Undo passes that map to AddToysToColorBarOverlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.Data.Data;

namespace UI.BusinessLogic.Commands
{
    public class DeletingColorBarOverlayCommand : CommandBase
    {
        private Dictionary<IColorBarOverlay, List<Toy>> _settingsRemoved;
        private Action _removeAction;

        public IEnumerable<Toy> ToysToBeDeleted { get; }

        public DeletingColorBarOverlayCommand(Interfaces.Data.IFacade facade, IEnumerable<Toy> toysToBeDeleted)
            : base(facade)
        {
            ToysToBeDeleted = toysToBeDeleted;
        }

        public override async Task Do()
        {
            // Kept as a delegate so Redo repeats the same removal, which also replaces the
            // recorded map with a fresh one.
            _removeAction = () =>
            {
                // The cast requires the facade to be the concrete Facade.Facade type, because
                // ColorBarManager is reached through it.
                _settingsRemoved = ((Facade.Facade)Facade).ColorBarManager.RemoveToysToColorBarOverlays(ToysToBeDeleted.ToList());
            };
            _removeAction();
        }

        public override async Task Undo()
        {
            ((Facade.Facade)Facade).ColorBarManager.AddToysToColorBarOverlays(_settingsRemoved);
        }

        public override async Task Redo()
        {
            _removeAction();
        }

        public override string Description { get; set; }
    }
}
