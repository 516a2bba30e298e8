/*
 * Abstract view-model base for a property panel that manages a list of input bucket toys. The
 * constructor copies the buckets into a list. On first read it builds a cubby manager and a
 * "Remove All" button, and it leaves the add toggle, AddInputs, to subclasses. Every button is
 * gated by a caller-supplied check, which defaults to always true. Setting AddingInput asks the
 * facade to refresh AddInputs. ProcessorRefresh adds change notifications for the two computed
 * properties that have no setter of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
    public abstract class InputsWrapper : RefreshableVmBase
    {
        protected readonly IFacade _facade;
        protected readonly Func<string> _getlabelName;
        /// <summary>
        /// Never null after construction, because the constructor puts in a lambda that returns
        /// true when none is given.
        /// </summary>
        protected readonly Func<bool> _buttonsEnabled;
        private bool _addingInput;
        protected ButtonValue _removeInputs;
        /// <summary>
        /// Created on the first read of PropertyPanelInputCubbyManager and then reused. It gets the
        /// list that InputBuckets holds at that moment, so a later assignment to InputBuckets does
        /// not reach a manager that already exists.
        /// </summary>
        private PropertyPanelInputCubbyManager _propertyPanelInputCubbyManager;
        [Refreshable]
        public abstract ToggleButtonValue AddInputs { get; }

        public List<Toy> InputBuckets { get; set; }

        public Func<string> ButtonLabel { get; set; }

        public InputsWrapper(IFacade facade, IEnumerable<Toy> inputBuckets, Func<string> labelName, Func<bool> buttonsEnabled = null)
        {
            _facade = facade;
            // ToList copies the caller's sequence, so later changes to that enumerable do not
            // change the buckets.
            InputBuckets = inputBuckets.ToList();
            _getlabelName = labelName;
            _buttonsEnabled = buttonsEnabled;
            if (_buttonsEnabled == null)
            {
                _buttonsEnabled = () => true;
            }
        }

        public bool AddingInput
        {
            get => _addingInput;
            set
            {
                // Setting the value it already has does nothing, so no extra refresh of the toggle
                // is requested.
                if (_addingInput == value)
                {
                    return;
                }
                _addingInput = value;
                // Refreshing AddInputs makes a toggle bound to AddingInput read the new state
                // again.
                _facade.RequestRefresh(AddInputs);
            }
        }

        [Refreshable]
        public PropertyPanelInputCubbyManager PropertyPanelInputCubbyManager => _propertyPanelInputCubbyManager ??
                                                                                (_propertyPanelInputCubbyManager =
                                                                                    new PropertyPanelInputCubbyManager(
                                                                                        _facade, InputBuckets,
                                                                                        _buttonsEnabled));

        /// <summary>
        /// Reading this also creates the cubby manager if it does not exist yet.
        /// </summary>
        public PropertyPanelCubbyVm InputBucketVm => PropertyPanelInputCubbyManager.InputBucketVm;

        [Refreshable]
        public ButtonValue RemoveAllFeatures
        {
            get
            {
                if (_removeInputs == null)
                {
                    _removeInputs = new ButtonValue(null,
                        () => Strings.Remove_All, DisplayPropertyTooltip.None,
                        HorizontalAlignment.Stretch);

                    // The click handler collects every Cubby child of every bucket at click time.
                    // It returns a DeleteCommand for the button to handle and does not run the
                    // deletion here.
                    _removeInputs.OnUserClicked = () =>
                    {
                        var toysToBeDeleted = InputBuckets
                            .SelectMany(t => t.Children.OfType<Cubby>())
                            .ToList();

                        return new DeleteCommand(_facade, toysToBeDeleted);
                    };
                    // Enabled only when at least one bucket has a child of any type and the
                    // external gate allows it. For example, with one empty bucket and one bucket
                    // holding a single child, the button is enabled if the gate returns true.
                    _removeInputs.EnabledCheck = () => InputBuckets.Any(t => t.Children.Any()) && _buttonsEnabled();
                }
                return _removeInputs;
            }
        }

        public bool InputBucketHasClickableItems
        {
            get
            {
                // A null bucket or a null Children list counts as having no cubbies instead of
                // throwing. The result is true when any bucket holds at least one Cubby.
                var cubbiesOfClickableInputs = InputBuckets
                    .Select(t => new
                    {
                        toy = t,
                        kids = t?.Children?.OfType<Cubby>() ?? new List<Cubby>()
                    }).Where(a => a.kids.Any())
                    .SelectMany(a => a.kids)
                    .Select(c => c)
                    .ToList();
                if (!cubbiesOfClickableInputs.Any())
                {
                    return false;
                }
                return cubbiesOfClickableInputs.Any();
            }
        }

        private bool MismatchedInputBuckets()
        {
            var kids = InputBuckets.First().GetChildToysAndDrillContainers();
            foreach (var ib in InputBuckets)
            {
                if (!ib.GetChildToysAndDrillContainers().ShareSameElements(kids))
                {
                    return true;
                }
            }
            return false;
        }

        public override void ProcessorRefresh()
        {
            // The base refresh runs first. Then the two derived properties raise their own
            // notifications, because nothing else signals that they changed.
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(InputBucketVm));
            RaisePropertyChanged(nameof(InputBucketHasClickableItems));
        }
    }
}
