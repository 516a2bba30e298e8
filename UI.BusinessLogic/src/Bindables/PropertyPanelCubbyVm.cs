/*
 * View model for one feature row in a property panel. It wraps another cubby view model and keeps
 * the bucket toys that row belongs to. When showReferencedChildren is set, it recursively wraps
 * each visible child cubby view model of the wrapped toy's first holder, which builds a tree of
 * rows. DeleteThisItem deletes every cubby that pairs with the wrapped toy across all buckets.
 * ProcessorRefresh passes refreshes down to the wrapped view model's children and to the delete
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
    public class PropertyPanelCubbyVm : CubbyViewModel, IRefreshable
    {
        private readonly Func<bool> _canRemoveItem;
        private ButtonValue _onRemoveFeature;

        public ICubbyViewModel CubbyVm { get; }

        public IEnumerable<Toy> Buckets { get; }

        /// <summary>
        /// Always true, so only _canRemoveItem decides whether the delete button is enabled.
        /// </summary>
        public bool CanDelete => true;

        public PropertyPanelCubbyVm(IFacade facade, ICubbyViewModel cubbyVm, IEnumerable<Toy> bucket, bool showReferencedChildren, Func<bool> canRemoveItem) : base(facade)
        {
            _canRemoveItem = canRemoveItem;
            CubbyVm = cubbyVm;
            // Uses the wrapped view model's cubby, which is also what Equals compares.
            Cubby = CubbyVm.Cubby;
            Buckets = bucket;

            if (showReferencedChildren)
            {
                // Children come from the holder's view model, not from cubbyVm. ToList takes a
                // snapshot before the loop starts. Each child gets the same flag, so the recursion
                // follows the whole holder tree. A hidden child is skipped together with
                // everything under it.
                foreach (var viewModel in cubbyVm.GetToy().GetFirstHolderOfMe().GetViewModel(Facade).Children.OfType<ICubbyViewModel>()
                    .ToList())
                {
                    if (viewModel.IsVisible)
                    {
                        // The lambda calls canRemoveItem each time it is checked, so children
                        // follow the parent's current answer.
                        var childVm = new PropertyPanelCubbyVm(facade, viewModel, Buckets, showReferencedChildren, () => canRemoveItem());
                        Children.Add(childVm);
                    }
                }
            }
        }

        [Refreshable]
        public ButtonValue DeleteThisItem
        {
            get
            {
                if (_onRemoveFeature == null)
                {
                    _onRemoveFeature = new ButtonValue(() => Strings.Remove_Feature,
                        () => Strings.Remove_Feature, DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left);

                    _onRemoveFeature.OnUserClicked = () =>
                    {
                        // The query is deferred and runs when DeleteCommand enumerates it. For
                        // example, if buckets A and B both pair the wrapped toy T with cubbies cA
                        // and cB, both cA and cB are deleted.
                        var toysToBeDeleted = Buckets
                            .SelectMany(t => t.GetSpecificChildToysAndDrillContainersForCubbyToyPairs<Toy>())
                            .Where(t => t.toy == CubbyVm.GetToy())
                            .Select(t => t.cubby);

                        return new DeleteCommand(CubbyVm.Facade, toysToBeDeleted);
                    };
                    _onRemoveFeature.EnabledCheck = () => _canRemoveItem() && CanDelete;
                }
                return _onRemoveFeature;

            }
        }

        public void ProcessorRefresh()
        {
            foreach (var child in this.CubbyVm.Children)
            {
                // Requests go to the children of the wrapped view model, not to this object's
                // Children.
                Facade.RequestRefresh(child.Descriptor);
            }
            DeleteThisItem.ProcessorRefresh();
        }

        public override bool Equals(object obj)
        {
            var other = obj as PropertyPanelCubbyVm;
            // Two wrappers are equal when they share the same Cubby, whatever the wrapped view
            // model or buckets are.
            return other != null && other.Cubby == this.Cubby;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
