/*
 * Wraps a Toy of type T and ties it to an IFacade, keeping UI state for the tree and graphics
 * views: visibility, selection, highlighting and whether the user renamed the toy. The normal
 * constructor wires Toy and Facade and then derives the starting visibility from the parent's view
 * model. The deserialization constructor restores only visibility and the rename flag, so
 * RestoreContext must reconnect Toy and Facade before graphics or commands can work. State changes
 * redraw through the graphics pane manager reached via Facade and fire events on a lazily created
 * EventManager. The name, color and callout editors turn user edits into building commands, while
 * refresh and computation hooks re-raise derived properties such as the adornment icon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.Helpers;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    /// <summary>
    /// Base VM for top-level Toy
    /// </summary>
    [Serializable]
    public abstract class ToyViewModel<T> : RefreshableVmBase, ISerializable, IToyViewModel
        where T : Toy
    {
        /// <summary>
        /// Because the class is generic, each constructed type such as ToyViewModel&lt;SomeToy&gt;
        /// gets its own static logger; it is used only by ProcessorRefresh.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ToyViewModel");
        #region enums
        /// <summary>
        /// The UI booleans are packed into one byte, and each bool property below reads or writes
        /// exactly one of these bits.
        /// </summary>
        [Flags]
        private enum Flags : byte
        {
            IsGraphicallyHighlighted = 1,
            IsGraphicalContext = 2,
            IsGraphicallySelected = 4,
            HasNameBeenChangedByUser = 8,
            IsSelectable = 16,
        }
        #endregion
        #region private members
        /// <summary>
        /// Stays null until the EventManager property is first read, so OnDispose and
        /// ProcessorRefresh use ?. and never create a manager just to fire into it.
        /// </summary>
        private EventManager<ToyVmEvent> _eventManager;
        private string _adornmentToolTip;
        /// <summary>
        /// Protected so the deserialization constructor can fill it directly, bypassing the
        /// setter's events and redraw.
        /// </summary>
        protected VisibilityState _visibilityState;
        /// <summary>
        /// New instances start selectable, and every other flag starts clear.
        /// </summary>
        private Flags _flags = Flags.IsSelectable;
        /// <summary>
        /// Built once by GetShowCriteriaSetButtonValue and reused on later calls.
        /// </summary>
        private MultiCriteriaButtonValue _showCriteria;
        /// <summary>
        /// Built lazily by Name; Restore sets it back to null so the next read rebuilds it.
        /// </summary>
        protected TextValue _name;
        #endregion
        #region abstract properties and methods
        public abstract string IconResource { get; }
        /// <summary>
        /// Null whenever Facade is null, for example after deserialization and before
        /// RestoreContext, so every redraw call here goes through ?.
        /// </summary>
        protected IGraphicsPaneMgr _gfxPaneMgr => Facade?.GraphicsPaneMgr;
        #endregion
        #region serialization implementation
        [System.Security.Permissions.SecurityPermission(
               System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Reads through the virtual property, so overrides decide what is stored; the
            // constructor below reads the same two keys back.
            info.AddValue("VisibilityState", VisibilityState);
            info.AddValue("NameChangedByUser", NameChangedByUser);
        }

        /// <summary>
        ///  FOR DESERIALIZATION ONLY.
        ///  The built object will not be connected to a Toy, Building or Facade.
        /// </summary>
        protected ToyViewModel(SerializationInfo info, StreamingContext context)
        {
            // Writes the field rather than the property, so no PropertyChanged, redraw or
            // Visibility event runs while the object is still disconnected.
            info.GetValue("VisibilityState", out _visibilityState);

            // The bit is set only when true. IsSelectable, already set by the field initializer,
            // is kept.
            if (info.GetBoolean("NameChangedByUser"))
            {
                _flags |= Flags.HasNameBeenChangedByUser;
            }
        }

        /// <summary>
        /// Reconnects a deserialized view model. The cast throws if toy is not a T, and
        /// InitializeUiStates is not re-run, so the deserialized visibility is kept.
        /// </summary>
        public virtual void RestoreContext(Toy toy, IFacade facade)
        {
            Toy = (T)toy;
            Facade = facade;
        }
        #endregion
        /// <summary>
        /// Drops the cached Name editor so the next read of Name builds a fresh one bound to the
        /// current Toy and Facade; the PropertyChanged makes bindings read it again.
        /// </summary>
        public virtual void Restore()
        {
            _name = null;
            RaisePropertyChanged("Name");
        }

        #region ctor & etc
        /// <summary>
        /// Facade and Toy must both be set before InitializeUiStates, which looks up the parent
        /// toy's view model through Facade.
        /// </summary>
        protected ToyViewModel(T toy, IFacade facade, VisibilityState desiredVisibility = default)
        {
            Facade = facade;
            Toy = toy;

            InitializeUiStates(desiredVisibility);
        }
        /// <summary>
        /// Copies only visibility, and it goes through the setter. Facade is still null here, so
        /// there is no redraw, but if the value differs from the default, PropertyChanged runs and
        /// an event manager is created to fire Visibility.
        /// </summary>
        protected ToyViewModel(ToyViewModel<T> source)
        {
            VisibilityState = source.VisibilityState;
        }
        /// <summary>
        /// Dispose is fired before the manager is disposed, so subscribers still receive it.
        /// </summary>
        protected override void OnDispose()
        {
            _eventManager?.Fire(ToyVmEvent.Dispose);
            _eventManager?.Dispose();

            base.OnDispose();
        }
        #endregion

        /// <summary>
        /// Builds the color editor plus a special-color checkbox. Opening the palette stores the
        /// toy's current color. While dragging, each change is written straight to the toy for a
        /// live preview with no command. On drag completion or a plain change, the stored color is
        /// put back first, so the returned command sees the change from the original color to the
        /// new one.
        /// </summary>
        protected ColorBindable GetColorDisplayProperty(bool showAlpha,
                                                        Func<bool> showColorFunc,
                                                        Func<string> specialColorLabelFunc,
                                                        Func<bool?> usingSpecialColorFunc)
        {
            Color? originalColor = null;
            var inDrag = false;

            var colorValue = new ColorValue(showAlpha, () => Strings.Color, DisplayPropertyTooltip.None)
            {
                DataSource = () => ((IObjectColor)Toy).ObjectColor,
                DragStarted = () => { inDrag = true; }
            };
            // Relies on PaletteOpened having stored originalColor before a drag completes, because
            // .Value is read without a HasValue check.
            colorValue.DragCompleted = () =>
            {
                ((IObjectColor)Toy).ObjectColor = originalColor.Value;
                var res = new SetCosmeticPropertyOrFieldInBuildingCommand(Facade, Toy, nameof(IObjectColor.ObjectColor),
                                                                          colorValue.BuildingValue, Toy);
                inDrag = false;
                return res;
            };
            colorValue.OnUserChanged = () =>
            {
                // Outside a drag, the preview color is rolled back only if the palette recorded an
                // original, and the returned command applies the final value.
                if (!inDrag)
                {
                    if (originalColor.HasValue)
                    {
                        ((IObjectColor)Toy).ObjectColor = originalColor.Value;
                    }
                    return new SetCosmeticPropertyOrFieldInBuildingCommand(Facade, Toy, nameof(IObjectColor.ObjectColor),
                                                                           colorValue.BuildingValue, Toy);
                }

                ((IObjectColor)Toy).ObjectColor = colorValue.BuildingValue;
                // During a drag the building is told of a cosmetic change so the preview redraws,
                // and null is returned so no command is recorded for each drag step.
                Facade.Building.OnToyCosmeticChange(Toy);
                return null;
            };
            colorValue.VisibilityCheck = showColorFunc;
            // Turns off the selected and highlighted overrides and redraws everything so the toy
            // shows its true color while the palette is open.
            colorValue.PaletteOpened = () =>
            {
                originalColor = ((IObjectColor)Toy).ObjectColor;
                var overrides = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.TranslatorSet;
                overrides.SelectedOverride = false;
                overrides.HighlightedOverride = false;
                Facade.RequestGraphicsUpdateForAllObjects();
            };
            // Setting the overrides back to null and redrawing reverses what PaletteOpened did.
            colorValue.PaletteClosed = () =>
            {
                originalColor = null;
                var overrides = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.TranslatorSet;
                overrides.SelectedOverride = null;
                overrides.HighlightedOverride = null;
                Facade.RequestGraphicsUpdateForAllObjects();
            };

            // The checkbox is hidden when no label function is given. Its changes become a
            // SetViewModelPropertyCommand on this view model's member named "_usingSpecialColor".
            var specialColorBinding = new BoolValue(specialColorLabelFunc ?? (() => string.Empty), DisplayPropertyTooltip.None)
            {
                DataSource = usingSpecialColorFunc,
                CommandWhenChanged = val =>
                                     new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_usingSpecialColor"), Toy,
                                                                     toyVM => toyVM, val),
                VisibilityCheck = () => specialColorLabelFunc != null
            };

            return new ColorBindable(colorValue, specialColorBinding);
        }
        public EventManager<ToyVmEvent> EventManager => _eventManager ?? (_eventManager = new EventManager<ToyVmEvent>(ToyVmEvent.Dispose));
        #region IToyViewModel implementation

        protected override bool RefreshFieldsOnly => true;
        public IFacade Facade { get; private set; }
        /// <summary>
        /// By default only this item is affected; SetGraphicallyHighlighted iterates whatever an
        /// override returns here.
        /// </summary>
        public virtual HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            return new HashSet<IToyViewModel> { this };
        }

        /// <summary>
        /// Unlike highlighting, setting this bit raises no notification and requests no redraw.
        /// </summary>
        public bool IsGraphicalContext
        {
            get { return _flags.HasFlag(Flags.IsGraphicalContext); }
            set
            {
                _flags = value ? _flags | Flags.IsGraphicalContext : _flags & ~Flags.IsGraphicalContext;
            }
        }

        public bool IsGraphicallySelected
        {
            get { return _flags.HasFlag(Flags.IsGraphicallySelected); }
            set
            {
                _flags = value ? _flags | Flags.IsGraphicallySelected : _flags & ~Flags.IsGraphicallySelected;
            }
        }

        public bool IsGraphicallyHighlighted
        {
            get { return _flags.HasFlag(Flags.IsGraphicallyHighlighted); }
            set
            {
                // The equality guard ensures that XOR flips exactly this bit and that redraws
                // happen only on real changes.
                if (value == _flags.HasFlag(Flags.IsGraphicallyHighlighted))
                {
                    return;
                }
                _flags = _flags ^ Flags.IsGraphicallyHighlighted;
                _gfxPaneMgr?.UpdateGraphicsForObjects(this.Yield());
            }
        }

        /// <summary>
        /// Each affected view model's own setter triggers its own redraw.
        /// </summary>
        public void SetGraphicallyHighlighted(bool val)
        {
            foreach (var vm in this.GraphicItemsIAffect())
            {
                vm.IsGraphicallyHighlighted = val;
            }
        }


        public T Toy { get; set; }
        public Toy GetToy() => Toy;

        /// <summary>
        /// True only when the toy is dirty, computable, and either not freezable or actively
        /// computed, and the building is computing. For example, a dirty frozen toy reports false
        /// even during a computation. The setter ignores its value.
        /// </summary>
        public virtual bool IsComputing
        {
            get
            {
                if (Toy is IDirtManagement dirtable
                    && dirtable.Dirty
                    && Toy is IComputable)
                {
                    if (!(Toy is IFreezable freezable) || freezable.ActivelyComputed)
                    {
                        return Facade.BuildingChangeHandler.IsBuildingComputing;
                    }
                }
                return false;
            }
// ReSharper disable once ValueParameterNotUsed
            set { }
        }
        /// <summary>
        /// AdornmentIconResource also depends on whether the building is computing, so both are
        /// re-raised.
        /// </summary>
        public void ComputingChanged()
        {
            RaisePropertyChanged(nameof(IsComputing));
            AdornerChanged();
        }

        public bool NameChangedByUser
        {
            get { return _flags.HasFlag(Flags.HasNameBeenChangedByUser); }
            set
            {
                _flags = value ? _flags | Flags.HasNameBeenChangedByUser : _flags & ~Flags.HasNameBeenChangedByUser;
            }
        }

        public void AdornerChanged()
        {
            RaisePropertyChanged(nameof(AdornmentIconResource));
        }

        public virtual VisibilityState VisibilityState
        {
            get
            {
                return _visibilityState;
            }
            set
            {
                // The equality guard keeps repeat sets from raising events, redrawing graphics or
                // firing Visibility.
                if (value == _visibilityState) return;
                _visibilityState = value;
                RaisePropertyChanged(nameof(VisibilityState));
                _gfxPaneMgr?.UpdateGraphicsForObjects(this.Yield());
                EventManager.Fire(ToyVmEvent.Visibility);
            }
        }

        /// <summary>
        /// Like IsGraphicallyHighlighted, but this also raises PropertyChanged.
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                return _flags.HasFlag(Flags.IsSelectable);
            }
            set
            {
                if (value == _flags.HasFlag(Flags.IsSelectable))
                {
                    return;
                }
                _flags = _flags ^ Flags.IsSelectable;
                RaisePropertyChanged(nameof(IsSelectable));
                _gfxPaneMgr?.UpdateGraphicsForObjects(this.Yield());

            }
        }

        public string AdornmentToolTip
        {
            get { return _adornmentToolTip; }
            protected set
            {
                _adornmentToolTip = value;
                RaisePropertyChanged(nameof(AdornmentToolTip));
            }
        }
        /// <summary>
        /// Reading this also sets AdornmentToolTip, which raises its own PropertyChanged. The
        /// checks are ordered: dirty first ("Computing" or "DirtyIcon"), then invalid computation,
        /// and otherwise a blank template with no tooltip.
        /// </summary>
        public virtual string AdornmentIconResource
        {
            get
            {
                if (Toy is IDirtManagement dirtable
                    && dirtable.Dirty)
                {
                    AdornmentToolTip = Strings.Entity_is_awaiting_recomputation_;
                    return Facade.BuildingChangeHandler.IsBuildingComputing ? "Computing" : "DirtyIcon";
                }
                if (Toy is IComputable computable && !computable.ComputationValid)
                {
                    var reason = computable.ReasonComputationIsInvalid;
                    if (reason == null)
                    {
                        AdornmentToolTip = Strings.Entity_is_not_currently_valid_;
                        return "ExclamationIcon";
                    }
                    AdornmentToolTip = reason.Translate();
                    return "ExclamationWithInfoIcon";
                }
                AdornmentToolTip = null;
                return "BlankControlTemplate";
            }
        }

        /// <summary>
        /// A toy that is not computable always counts as valid.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                var computable = Toy as IComputable;
                return computable == null || computable.ComputationValid;
            }
        }

        /// <summary>
        /// Only a freezable toy that is not actively computed counts as frozen.
        /// </summary>
        public virtual bool IsFrozen
        {
            get
            {
                var freezable = Toy as IFreezable;
                return freezable != null && !freezable.ActivelyComputed;
            }
        }
        public virtual ICommand OnAdornmentClick => null;
        public bool IsAdormentClickEnabled => OnAdornmentClick != null;

        /// <summary>
        /// A new list is built on each call. Properties and Delete are always present, and the
        /// others are added by the toy's or view model's capabilities. The criteria action is left
        /// out when this view model, or the view model of the construction whose nominal or actual
        /// is this toy, is itself a criteria.
        /// </summary>
        public virtual List<IUserAction> GetMenuItems()
        {
            var result = new List<IUserAction>
            {
                new PushToPropertiesPanelUserAction
                {
                    Facade = Facade
                },
                new DeleteSelectedObjectsUserAction( Facade )
            };

            if (this is IMeasurementTargetViewModel)
            {
                result.Add(new RemeasureUserAction { Facade = Facade });
            }
            if (!(this is ICriteria)
                && !(Toy is MetrologyBuildingToy nt && nt.GetConstructionForWhichIAmTheNominalOrActual().GetViewModel() is ICriteria))
            {
                result.Add(new PushToCriteriaPanelUserAction { Facade = Facade });
            }

            if (Toy is IDrillableContainer)
            {
                result.Add(new ImportUserActionBase(Facade, null, Toy));
            }

            if (Toy is IExportablePoints)
            {
                result.Add(new ExportPointsUserAction(Facade));
            }

            if (Toy is IFreezable)
            {
                result.Add(new AddPlayFrozenStateUserAction(Facade, null, true));
            }

            if (this is IMeasurementTargetViewModel)
            {
                result.Add(new AddPlayMeasurementTargetUserAction(Facade));
            }

            if (Toy is IRegionalValues regionalValues
                  && regionalValues.CanHaveRegionalValues())
            {
                result.Add(new SetGraphicsColorizationUserAction(Facade));
            }

            if (this is IProvideColorizationSettingsViewModel provider &&
                provider.ToleranceSettingsBindable != null)
            {
                result.Add(new ToggleColorBarUserAction(Facade));
            }

            // Only an exact Hidden state drops the visibility, show-only and fit actions;
            // AncestorHidden still gets them.
            if (VisibilityState != VisibilityState.Hidden)
            {
                result.Add(new SetVisibilityUserAction { Facade = Facade });
                result.Add(new ShowOnlyUserAction { Facade = Facade });
                result.Add(new GraphicsFitSelectedUserAction(Facade));
            }

            return result;
        }

        /// <summary>
        /// Captures Facade and Toy on the first call, so a later change to Toy is not reflected in
        /// the cached button.
        /// </summary>
        protected MultiCriteriaButtonValue GetShowCriteriaSetButtonValue()
        {
            if (_showCriteria == null)
            {
                _showCriteria = new MultiCriteriaButtonValue(Facade,
                    Toy.Yield(), null,
                    () => Strings.Criteria);
            }
            return _showCriteria;
        }

        /// <summary>
        /// The facade argument is notified, not the Facade property, and a null argument skips
        /// notification. Graphics are removed only when hasGraphics is true. The inherited
        /// _noPropChangedEvents flag is set before the facade is notified and Dispose runs.
        /// </summary>
        public void Dispose(IFacade facade, bool hasGraphics = false)
        {
            if (hasGraphics)
            {
                _gfxPaneMgr?.RemoveGraphicsForObjects(this.Yield());
            }
            _noPropChangedEvents = true;
            facade?.OnToyViewModelDeleted(this);
            Dispose();
        }

        #endregion
        #region overrides

        /// <summary>
        /// A view model whose toy has no building logs a warning and returns without raising
        /// anything.
        /// </summary>
        public override void ProcessorRefresh()
        {
            var toy = Toy as Thing;
            if (toy?.GetBuilding() == null)
            {
                logger.Warn("ProcessorRefresh called on disconnected ToyVm!");
                return;
            }
            RaisePropertyChanged("IsFrozen");
            RaisePropertyChanged("IsValid");
            RaisePropertyChanged(nameof(AdornmentIconResource));
            RaisePropertyChanged(nameof(IconResource));
            base.ProcessorRefresh();
            // The null-conditional means Refresh is fired only if someone has already created
            // the event manager; refresh never creates one.
            _eventManager?.Fire(ToyVmEvent.Refresh);
        }

        /// <summary>
        /// Unlike ProcessorRefresh, this reads EventManager, so it creates the manager if needed
        /// before firing Computed.
        /// </summary>
        public virtual void OnComputed()
        {
            EventManager.Fire(ToyVmEvent.Computed);

            //the ProcessorRefresh will deal with properties that only change with Toy properties.
            //this is for those attributes that are 
            // not directly on Toy
            RaisePropertyChanged(nameof(AdornmentIconResource));
        }

        #endregion

        #region private methods
        /// <summary>
        /// If the parent toy has no view model, visibility stays at its field value. A Hidden
        /// request, or a parent that is a RootToy, takes the requested value as is. A Visible or
        /// AncestorHidden parent turns a default request into Visible, and any other parent state
        /// takes the request unchanged.
        /// </summary>
        private void InitializeUiStates(VisibilityState desiredVisibility)
        {
            var parent = Toy.GetParent()?.GetToy();
            var treeNodeDescriptor = Facade.ViewModelForToy(parent);
            if (treeNodeDescriptor == null) return;
            if (desiredVisibility == VisibilityState.Hidden || parent is RootToy)
            {
                VisibilityState = desiredVisibility;
                return;
            }
            switch (treeNodeDescriptor.VisibilityState)
            {
                case VisibilityState.Visible:
                case VisibilityState.AncestorHidden:
                    VisibilityState = desiredVisibility == default(VisibilityState) ? VisibilityState.Visible : desiredVisibility;
                    break;
                default:
                    VisibilityState = desiredVisibility;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Edits are checked by RenameToyUserAction.ValidChange against the current Toy and
        /// committed as a RenameToyCommand carrying the editor's BuildingValue.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Order = 0, Intersectable = false, PreferedTemplate = "TextEntryLabelLeft")]
        public virtual ITextValue Name
        {
            get
            {
                if (_name == null)
                {
                    _name = new TextValue(() => Facade,
                                                   () => Strings.Name,
                                                   DisplayPropertyTooltip.None,
                                                   false)
                    {
                        DataSource = () => Toy?.Name,
                        ValidChange = proposedName => RenameToyUserAction.ValidChange(proposedName, Toy),
                        OnUserChanged = () => new RenameToyCommand(Facade, Toy, _name.BuildingValue)
                    };
                }
                return _name;
            }
        }

        /// <summary>
        /// Null when the toy's building is not a MetrologyBuilding.
        /// </summary>
        protected DisplayConverter Converter => (Toy.GetBuilding() as MetrologyBuilding)?.Converter;

        /// <summary>
        ///     Used to create a command for collection management that just flips the callout bit
        /// </summary>
        public static BoolValue GetCreateCalloutBoolValue(IFacade facade, MetrologyBuildingToy toy)
        {
            // Checking adds a callout. Unchecking removes one only if it exists, and otherwise
            // returns null so no command is issued.
            var boolVal = new BoolValue(() => Strings.Show_Callout, DisplayPropertyTooltip.None);

            boolVal.DataSource = () => toy.GetCallout() != null;

            boolVal.OnUserChanged = () =>
            {
                if (boolVal.BuildingValue)
                {
                    return new AddCalloutToParentCommand(facade, toy);
                }
                return toy.GetCallout() == null ? null : new RemoveCalloutFromParentCommand(facade, toy);
            };

            return boolVal;
        }
        #region ToString override for Debugging

        public override string ToString()
        {
            // Reuses the toy's text with its "Cubby:" tag replaced; a disconnected view model
            // prints a fixed marker instead.
            return Toy?.ToString().Replace("Cubby:", "ToyViewModel:") ?? " < disconnected ToyViewModel>";
        }
        #endregion

    }
}
