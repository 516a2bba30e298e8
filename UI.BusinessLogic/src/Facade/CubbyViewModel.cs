using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
    /// <summary>
    /// The tree node of one cubby: it shows the view model of the toy the cubby holds, and its
    /// children are the nodes of that toy's child cubbies. A toy held by several cubbies has its
    /// children under its first holder; the other holders are references.
    /// </summary>
    [Serializable]
    public class CubbyViewModel : TreeNode, ICubbyViewModel
    {
        private IToyViewModel _toyViewModel;
        private bool _isReference;

        public CubbyViewModel()
        {
        }

        public CubbyViewModel(IFacade facade)
        {
            Facade = facade;
        }

        /// <summary>A copy of the node with the same cubby, toy view model and state, and no children.</summary>
        public CubbyViewModel(CubbyViewModel source)
        {
            Facade = source.Facade;
            Cubby = source.Cubby;
            _toyViewModel = source.ToyViewModel;
            _isReference = source.IsReference;
            IsExpanded = source.IsExpanded;
        }

        protected CubbyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue(nameof(IsReference), out _isReference);
            if (info.GetValue(nameof(Children), out List<IDataTreeNode> children) && children != null)
            {
                Children = children;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(IsReference), _isReference);
            info.AddValue(nameof(Children), Children.ToList());
        }

        public IFacade Facade { get; private set; }

        public Cubby Cubby { get; protected set; }

        public IToyViewModel ToyViewModel
        {
            get => _toyViewModel;
            set
            {
                _toyViewModel = value;
                RaisePropertyChanged(nameof(ToyViewModel));
                RaisePropertyChanged(nameof(Descriptor));
            }
        }

        public Toy GetToy() => Cubby?.GetToy();

        public override ITreeNodeDescriptor Descriptor => ToyViewModel;

        public override bool IsSelected => Facade?.SelectionManager?.IsSelected(this) ?? false;

        public override bool IsContext => Facade?.SelectionManager?.Context == this;

        public override bool IsReference
        {
            get => _isReference;
            set
            {
                _isReference = value;
                RaisePropertyChanged(nameof(IsReference));
            }
        }

        public override bool IsExpandable => Children.Any();

        public override bool IsVisible => ToyViewModel?.VisibilityState == VisibilityState.Visible;

        public override string MasterPathToRoot => Thing.ConvertCubbyListToPath(Cubby?.GetPathAsCubbies());

        public List<IUserAction> GetMenuItems() => ToyViewModel?.GetMenuItems() ?? new List<IUserAction>();

        public void Update()
        {
            RaisePropertyChanged(nameof(Descriptor));
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(IsSelected));
            RaisePropertyChanged(nameof(IsContext));
            RaisePropertyChanged(nameof(IsExpandable));
        }

        public IEnumerable<IToyViewModel> GetWrappedDescendantToyViewModels()
        {
            var found = new HashSet<IToyViewModel>();
            foreach (var child in Children.OfType<ICubbyViewModel>())
            {
                if (child.ToyViewModel != null)
                {
                    found.Add(child.ToyViewModel);
                }
                found.UnionWith(child.GetWrappedDescendantToyViewModels());
            }
            return found;
        }

        /// <summary>
        /// Puts the node among the children in the order its cubby has in masterList (the parent
        /// toy's children): after every child whose cubby comes before masterIndex.
        /// </summary>
        public void InsertCubbyVmInProperIndex(List<Cubby> masterList, int masterIndex, ICubbyViewModel cubVm)
        {
            if (cubVm == null || Children.Contains(cubVm))
            {
                return;
            }
            var index = Children.OfType<ICubbyViewModel>().Count(c =>
            {
                var i = masterList?.IndexOf(c.Cubby) ?? -1;
                return i >= 0 && (masterIndex < 0 || i < masterIndex);
            });
            Children.Insert(Math.Min(index, Children.Count), cubVm);
            RaisePropertyChanged(nameof(IsExpandable));
        }

        /// <summary>
        /// Takes the node out of its parent and out of the facade. When its cubby was the toy's
        /// last holder, the toy view model leaves the facade too and is handed back for disposal.
        /// </summary>
        public async Task<IToyViewModel> Delete(Thing removedCubbyParent, Toy detachedToy, bool wasLastHolderOfToy, IFacade facade,
            bool disposeToy = true, bool disposingFacade = false)
        {
            ParentViewModel(removedCubbyParent, facade)?.Children.Remove(this);
            await facade.OnCubbyViewModelDeleted(this);

            IToyViewModel removed = null;
            if (wasLastHolderOfToy && ToyViewModel != null)
            {
                removed = ToyViewModel;
                facade.OnToyViewModelDeleted(removed);
                if (disposeToy && disposingFacade)
                {
                    removed.Dispose(facade);
                    removed = null;
                }
            }
            Dispose();
            return removed;
        }

        /// <summary>Removes the cubby from the building; the building's change packets then delete the node.</summary>
        public void RemoveCubby()
        {
            if (Cubby != null)
            {
                Facade?.Building?.RemoveCubby(Cubby);
            }
        }

        public void RestoreContext(Cubby cubby, IFacade facade)
        {
            Cubby = cubby;
            Facade = facade;
            _toyViewModel = facade.ViewModelForToy(cubby.GetToy());
        }

        public void Restore(Cubby buildingRoot, IFacade facade)
        {
            if (Cubby == null)
            {
                RestoreContext(buildingRoot, facade);
            }
            Update();
        }

        /// <summary>Disposes the subtree (children first) and, at a toy's first holder, the toy view model.</summary>
        public async Task CascadingDispose(IFacade facade)
        {
            foreach (var child in Children.OfType<ICubbyViewModel>().ToList())
            {
                await child.CascadingDispose(facade);
            }
            if (!IsReference)
            {
                ToyViewModel?.Dispose(facade);
            }
            Dispose();
        }

        /// <summary>
        /// Makes the node of a cubby (and of the toy's view model when it has none yet), puts it
        /// under its parent's node and registers it with the facade; the toy's child cubbies get
        /// theirs too. Null when the cubby is not shown in the tree.
        /// </summary>
        public static CubbyViewModel Factory(Cubby cubby, Toy toy, IFacade facade, int index)
        {
            if (!ShouldWrapCubby(cubby, toy, facade, out var parentVm))
            {
                return null;
            }
            if (facade.ViewModelForCubby(cubby) is CubbyViewModel existing)
            {
                return existing;
            }

            var toyVm = facade.ViewModelForToy(toy) ?? ToyViewModelFactory.WrapToy(toy, facade);
            var cvm = toy is CalloutToy ? new CalloutCubbyViewModel(facade) : new CubbyViewModel(facade);
            cvm.Cubby = cubby;
            cvm._toyViewModel = toyVm;
            cvm._isReference = toy.GetFirstHolderOfMe() != cubby;
            (cvm as CalloutCubbyViewModel)?.SetupInitialViewExpanded();

            parentVm?.InsertCubbyVmInProperIndex(cubby.GetParent()?.GetChildren().OfType<Cubby>().ToList(), index, cvm);
            facade.OnCubbyViewModelCreated(cvm);

            if (!cvm.IsReference)
            {
                foreach (var child in toy.GetChildren().OfType<Cubby>().ToList())
                {
                    if (facade.ViewModelForCubby(child) is ICubbyViewModel childVm)
                    {
                        cvm.InsertCubbyVmInProperIndex(toy.GetChildren().OfType<Cubby>().ToList(), child.IndexInParent(), childVm);
                    }
                    else
                    {
                        Factory(child, child.GetToy(), facade, child.IndexInParent());
                    }
                }
            }
            return cvm;
        }

        /// <summary>
        /// A cubby is shown when its toy is one the tree shows and it is the building's root or its
        /// parent toy's first holder is shown (parentVm: that holder's node).
        /// </summary>
        public static bool ShouldWrapCubby(Cubby cubby, Toy toy, IFacade facade, out ICubbyViewModel parentVm)
        {
            parentVm = null;
            if (cubby == null || facade == null || !ToyViewModelFactory.ShouldWrapToy(toy))
            {
                return false;
            }
            if (cubby is RootCubby)
            {
                return true;
            }
            var parent = cubby.GetParent();
            var holder = parent is Toy parentToy ? parentToy.GetFirstHolderOfMe() : parent as Cubby;
            parentVm = facade.ViewModelForCubby(holder);
            return parentVm != null && !parentVm.IsReference;
        }

        /// <summary>Makes the nodes of the building's root cubby and everything under it; returns the root's.</summary>
        public static CubbyViewModel WrapRootCubbyAndDescendents(Building building, IFacade facade)
        {
            var root = building.Root;
            return Factory(root, root.GetToy(), facade, 0);
        }

        private static ICubbyViewModel ParentViewModel(Thing parent, IFacade facade)
        {
            var holder = parent is Toy parentToy ? parentToy.GetFirstHolderOfMe() : parent as Cubby;
            return holder == null ? null : facade.ViewModelForCubby(holder);
        }
    }
}
