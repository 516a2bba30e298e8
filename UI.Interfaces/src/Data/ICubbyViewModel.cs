/*
 * A tree-node view model wrapping a Cubby and its toy view model within a facade. It provides
 * deletion, restoration, menu items, cascading disposal, and insertion of child view models at the
 * proper index.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data {
    public interface ICubbyViewModel : IExposeToy, IDataTreeNode {
        IFacade Facade { get; }
        Cubby Cubby { get; }
        /// <summary>
        /// Asynchronous; it takes the removed cubby's parent, the detached toy and whether this was
        /// the toy's last holder, and returns a toy view model. disposeToy defaults to true and
        /// disposingFacade to false.
        /// </summary>
        Task<IToyViewModel> Delete(Thing removedCubbyParent, Toy detachedToy, bool wasLastHolderOfToy, IFacade facade,
            bool disposeToy = true, bool disposingFacade = false);
        void RemoveCubby();
        void Restore(Cubby buildingRoot, IFacade facade);
        void RestoreContext(Cubby cubby, IFacade facade);
        IToyViewModel ToyViewModel { get; }
        List<IUserAction> GetMenuItems();
        Task CascadingDispose(IFacade facade);
        void Update();
        IEnumerable<IToyViewModel> GetWrappedDescendantToyViewModels();
        void InsertCubbyVmInProperIndex(List<Cubby> masterList, int masterIndex, ICubbyViewModel cubVm);
    }
}
