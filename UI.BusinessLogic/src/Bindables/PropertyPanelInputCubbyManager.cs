/*
 * Builds the property-panel tree for a group of input buckets and keeps it current. The root view
 * model is built on the first read of InputBucketVm and then reused. When the buckets' children
 * differ, only the children common to every bucket are shown, matched by Toy, followed by a
 * mismatch entry. On each ProcessorRefresh a fresh tree is built and merged into the existing one
 * by Cubby, so matching child view models keep their instances. Every method that reads
 * InputBuckets calls First, so an empty list throws InvalidOperationException.
 */
using GARSALIA.Data.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.Bindables
{
    public class PropertyPanelInputCubbyManager : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly Func<bool> _buttonsEnabled;

        public SafeObservableCollection<PropertyPanelCubbyVm> SelectedItems { get; } =
            new SafeObservableCollection<PropertyPanelCubbyVm> { NeverOnUiThread = false };

        public List<Toy> InputBuckets { get; }

        public PropertyPanelInputCubbyManager(IFacade facade, List<Toy> inputBuckets, Func<bool> buttonsEnabled)
        {
            InputBuckets = inputBuckets;
            _facade = facade;
            _buttonsEnabled = buttonsEnabled;
        }

        private bool AllChildrenInInputBucketsMatch(List<Toy> inputBuckets)
        {
            // Each bucket's children are checked against the first bucket's set; one failure is
            // enough to return false.
            var firstInputBucketChildren = inputBuckets.First().GetChildToysAndDrillContainers();
            foreach (var inputBucket in inputBuckets)
            {
                if (!inputBucket.GetChildToysAndDrillContainers().ShareSameElements(firstInputBucketChildren))
                {
                    return false;
                }
            }

            return true;
        }

        private PropertyPanelCubbyVm _inputBucketVm;
        [Refreshable]
        public PropertyPanelCubbyVm InputBucketVm
        {
            get
            {
                // The root is built once and then only updated in place by
                // UpdatePropertyPanelCubbyVm, so bindings to this instance stay valid.
                if (_inputBucketVm == null)
                {
                    _inputBucketVm = GetPropertyPanelCubbyVm();
                    return _inputBucketVm;
                }
                else
                {
                    return _inputBucketVm;
                }
            }
        }

        private List<ICubbyViewModel> GetInputBucketsChildren(Toy inputBucket)
        {
            // Children come from the view model of the bucket's first holder, and hidden ones are
            // skipped; a view model that is not a tree node gives an empty list.
            var inputBucketCubbyVm = _facade.ViewModelForCubby(inputBucket.GetFirstHolderOfMe());

            if (inputBucketCubbyVm is IDataTreeNode node)
            {
                return node.Children.OfType<ICubbyViewModel>().Where(cvm => cvm.IsVisible).ToList();
            }

            return new List<ICubbyViewModel>();
        }

        /// <summary>
        /// Two view models count as equal when they wrap the same Toy, so instances taken from
        /// different buckets can be intersected.
        /// </summary>
        internal class CubbyVmPropPanelEqualityComparer : IEqualityComparer<ICubbyViewModel>
        {
            public bool Equals(ICubbyViewModel x, ICubbyViewModel y)
            {
                return x?.GetToy() == y?.GetToy();
            }

            public int GetHashCode(ICubbyViewModel obj)
            {
                return obj.GetToy().GetHashCode();
            }
        }

        private PropertyPanelCubbyVm GetPropertyPanelCubbyVm()
        {
            var cube = new CubbyViewModel(_facade)
            {
                Children = new SafeObservableCollection<IDataTreeNode> { NeverOnUiThread = false }
            };

            var inputBucketVm = new PropertyPanelCubbyVm(_facade, cube, InputBuckets, false, _buttonsEnabled);

            bool isMismatchedInputBucket = false;

            var firstInputBucket = InputBuckets.First();
            var firstInputBucketChildren = GetInputBucketsChildren(firstInputBucket);
            // A copy is made so the intersection below can replace it without touching the first
            // bucket's list.
            var childrenCommonToInputBuckets = firstInputBucketChildren.ToList();
            if (!AllChildrenInInputBucketsMatch(InputBuckets))
            {
                isMismatchedInputBucket = true;

                // The list starts from bucket 0, so the loop starts at 1. Example: toys {p,q,r}
                // and {q,r,s} leave {q,r}, in the first bucket's order and using its view model
                // instances.
                for (var i = 1; i < InputBuckets.Count; i++)
                {
                    childrenCommonToInputBuckets = childrenCommonToInputBuckets
                        .Intersect(GetInputBucketsChildren(InputBuckets[i]),
                            new CubbyVmPropPanelEqualityComparer())
                        .ToList();
                }
            }

            foreach (var inputBucketChild in childrenCommonToInputBuckets)
            {
                // The fourth argument is true when the child's toy is an IDrillableContainer.
                inputBucketVm.Children.Add(new PropertyPanelCubbyVm(_facade, inputBucketChild, InputBuckets,
                    inputBucketChild.GetToy() is IDrillableContainer, _buttonsEnabled));
            }

            if (isMismatchedInputBucket)
            {
                // The mismatch entry is added after the common children, and its enabled callback
                // always returns false.
                inputBucketVm.Children.Add(new MultiMismatchedInputsCubbyVm(_facade, InputBuckets, false, () => false));
            }

            return inputBucketVm;
        }

        private void UpdatePropertyPanelCubbyVm()
        {
            void refreshChildren(PropertyPanelCubbyVm cubbyVm)
            {
                _facade?.RequestRefresh(cubbyVm);

                foreach (var child in cubbyVm.Children.OfType<PropertyPanelCubbyVm>())
                {
                    refreshChildren(child);
                }
            }

            // This tree is only a template; its nodes are adopted only where the existing tree has
            // no match.
            var newViewModel = GetPropertyPanelCubbyVm();
            SyncChildren(InputBucketVm, newViewModel);

            // Refresh requests go to every PropertyPanelCubbyVm below the root, but not to the
            // root itself.
            foreach (var c in InputBucketVm.Children.OfType<PropertyPanelCubbyVm>())
            {
                refreshChildren(c);
            }
        }

        /// <summary>
        /// Removes existing children with no Cubby match in the new tree, recurses into matched
        /// pairs, adds new children that are absent, then reorders to the new tree's order.
        /// Collection-changed events on the UI thread are switched off for the whole merge.
        /// </summary>
        private void SyncChildren(PropertyPanelCubbyVm workingCubbyVm, PropertyPanelCubbyVm newCubbyVm)
        {
            var safebc = workingCubbyVm.Children as SafeObservableCollection<IDataTreeNode>;

            safebc.ShutOffCollectionChangedEventsOnUiThread = true;
            foreach (var child in workingCubbyVm.Children.OfType<PropertyPanelCubbyVm>().ToList())
            {
                var newChild = newCubbyVm.Children.OfType<PropertyPanelCubbyVm>().FirstOrDefault(c => c.Cubby == child.Cubby);
                if (newChild == null)
                {
                    workingCubbyVm.Children.Remove(child);
                }
                else
                {
                    SyncChildren(child, newChild);
                }
            }

            foreach (var child in newCubbyVm.Children.OfType<PropertyPanelCubbyVm>().ToList())
            {
                var oldChild = workingCubbyVm.Children.OfType<PropertyPanelCubbyVm>()
                    .FirstOrDefault(c => c.Cubby == child.Cubby);
                if (oldChild == null)
                {
                    workingCubbyVm.Children.Add(child);
                }
                else
                {
                    SyncChildren(oldChild, child);
                }
            }

            // Reordering matches items by Cubby, so the preserved instances end up in the new
            // tree's order.
            safebc.ReorderSafeObservableUsingMoveMethod(
                newCubbyVm.Children.ToList(),
                (cvm1, cvm2) => (cvm1 as UI.BusinessLogic.Facade.CubbyViewModel)?.Cubby == (cvm2 as UI.BusinessLogic.Facade.CubbyViewModel)?.Cubby);

            safebc.ShutOffCollectionChangedEventsOnUiThread = false;
        }

        public override void ProcessorRefresh()
        {
            // The tree is merged before the base refresh runs.
            UpdatePropertyPanelCubbyVm();
            base.ProcessorRefresh();
        }
    }
}
