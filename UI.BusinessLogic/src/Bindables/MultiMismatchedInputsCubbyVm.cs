/*
 * Property-panel cubby item built around a fresh CubbyViewModel. Its toy view model is replaced
 * with a wildcard toy named "*", and the wildcard's name-change handler returns null, so editing
 * the name yields no command.
 */
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    public class MultiMismatchedInputsCubbyVm : PropertyPanelCubbyVm
    {
        public MultiMismatchedInputsCubbyVm(IFacade facade, IEnumerable<Toy> bucket, bool showReferencedChildren, System.Func<bool> canRemoveItem) : base(facade, new CubbyViewModel(facade), bucket, showReferencedChildren, canRemoveItem)
        {
            // The wildcard toy is created only for display and is not added to any bucket.
            var wildCard = new GenericToyViewModel(new Toy() { Name = "*" }, facade);
            if (CubbyVm is CubbyViewModel cbVm)
            {
                cbVm.ToyViewModel = wildCard;
            }

            wildCard.Name.OnUserChanged = () => null;
        }
    }
}
