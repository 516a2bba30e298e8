/*
 * Runs one selection prompt on a graphics pane, decides which candidates may be picked, and hands
 * the final pick to subclass hooks. Begin wraps the completion callback so that it fires at most
 * once. It saves the pane's selection features and selection mode and installs this step's own,
 * then flags each toy view model as selectable or not and locks the user's mode switching. The
 * hover methods route each candidate by its runtime type through the IsSelectable and OnMouse*
 * overloads and keep pane highlights current. Selected passes the pick through PreviewSelection
 * and OnSelected, then completes with the new steps or with a copy of this step. OnCleanup undoes
 * what Begin set up, so it needs Begin to have run first.
 */
namespace UI.BusinessLogic.Prompting
{
    #region Using Directives

    using Facade;
    using Helpers;
    using Interfaces;
    using Interfaces.Data;
    using Interfaces.Graphics;
    using Interfaces.Managers;
    using Interfaces.Prompting;
    using Managers;
    using GARSALIA.Core;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Graphics;
    using GARSALIA.GraphicsPanes;
    using GARSALIA.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using ViewModels.Base;
    using ViewModels.Toys;
    using static Managers.SelectionManager;

    #endregion

    public abstract class SelectionStep : PromptStepBase
    {
        #region Fields

        /// <summary>
        /// The new modifier hides the base class logger, so code in this class logs under the
        /// "SelectionStep" name.
        /// </summary>
        private new static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SelectionStep");
        #endregion Fields
        /// <summary>
        /// A delegate rather than a string, so the text is rebuilt on every read of PromptText;
        /// when the delegate is null the result is just the suffix, for example ":".
        /// </summary>
        protected readonly Func<string> _promptText;
        /// <summary>
        /// Assigned from Facade.ToolsViewModel in Begin and dereferenced in OnCleanup, so cleanup
        /// needs Begin to have run on this instance.
        /// </summary>
        public IToolsViewModel Tools;
        #region Constructors

        protected SelectionStep(Func<string> promptText)
        {
            this._promptText = promptText;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Flag set: Begin compares it numerically against SelectionModes.Object to pick the
        /// component-edit state, and IsToyValidForComponentSelection tests single flags in it.
        /// </summary>
        public abstract SelectionModes AllowedSelectionModes { get; }
        public bool RequiresInput { get; protected set; } = true;

        #endregion
        /// <summary>
        /// Each step owns its own list; MakeCopy copies the contents into a new list, so changes
        /// made to a copy's exclusions do not reach the original.
        /// </summary>
        public GarsaliaThreadSafeList<Toy> ToysToExcludeFromGhosting { get; private set; } = new GarsaliaThreadSafeList<Toy>();



        #region Methods
        /// <summary>
        /// Selected calls this when RepeatAfterSelection is set. The base makes the copy, and the
        /// two members declared here are carried over explicitly.
        /// </summary>
        public override IPromptStep MakeCopy()
        {
            var newStep = (SelectionStep)base.MakeCopy();
            newStep.RequiresInput = this.RequiresInput;
            newStep.ToysToExcludeFromGhosting = new GarsaliaThreadSafeList<Toy>(this.ToysToExcludeFromGhosting);
            return newStep;
        }

        #endregion

        public string PromptText
        {
            get
            {
                // Steps that repeat or accept several picks append a space and the localized
                // "enter when done" string before the colon; a prompt of "Pick edge" otherwise
                // reads "Pick edge:".
                if (this.RepeatAfterSelection || this.AllowMultipleSelection)
                {
                    return this._promptText?.Invoke() + " " + Localization.Strings._Enter_When_Done_ + ":";
                }
                else
                {
                    return this._promptText?.Invoke() + ":";
                }
            }
        }

        /// <summary>
        /// When false, Begin forces single selection mode, the plain selection tool and no poly or
        /// box select.
        /// </summary>
        public virtual bool AllowMultipleSelection => false;
        /// <summary>
        /// When true, Selected completes with a fresh copy of this step instead of the steps
        /// returned by OnSelected, so the same prompt is asked again.
        /// </summary>
        protected virtual bool RepeatAfterSelection => false;

        #region Properties

        /// <summary>
        /// Resolved from the injector on every access instead of being cached.
        /// </summary>
        private static ICursorManager CursorManager => GarsaliaLightVmBase.Injector.GetInstance<ICursorManager>();

        #endregion

        #region Methods

        // Wraps CursorManager changes
        public async void UpdateCursor(string prompt)
        {
            // Same suffix rule as PromptText, but applied to the caller's text instead of the
            // stored delegate.
            if (this.RepeatAfterSelection || this.AllowMultipleSelection)
            {
                prompt = prompt + " " + Localization.Strings._Enter_When_Done_ + ":";
            }
            else
            {
                prompt += ":";
            }
            await CursorManager.OverrideCursorForPrompting("StandardPromptCursor", prompt);
        }
        // Wraps CursorManager changes
        public async void SetCursor(string dataTemplate)
        {
            // Keeps the current PromptText but shows it with the given data template instead of
            // the standard prompt cursor.
            await CursorManager.OverrideCursorForPrompting(dataTemplate, this.PromptText);
        }
        public override async Task Begin(IFacade facade, Func<IEnumerable<IPromptStep>, Task> stepComplete)
        {
            using (new TimeObserver("SelectionStep - Begin"))
            {
                // Shared by the wrapper and the checks below; after the first completion, later
                // calls to StepComplete are ignored.
                bool complete = false;
                var wrappedStepComplete = new Func<IEnumerable<IPromptStep>, Task>(async s =>
                {
                    if (complete)
                        return;
                    complete = true;
                    await stepComplete(s);
                });
                // Subclasses and Selected complete through StepComplete, so storing the wrapper
                // and not the raw callback is what limits completion to one call.
                this.StepComplete = wrappedStepComplete;
                Facade = facade;
                // Restored in OnCleanup, because the single-selection override below changes the
                // manager's mode.
                _startSelectionMode = Facade.SelectionManager.SelectionMode;
                Tools = Facade.ToolsViewModel;

                // If no pane has been targeted, the main graphics pane is used.
                if (this.TargetedGraphicsPaneViewModel == null)
                {
                    this.TargetedGraphicsPaneViewModel = this.Facade.MainGraphicsViewModel.GraphicsPaneViewModel;
                }

                // The targeted pane's disposal cancels the whole
                // prompt. The registration is disposed in OnCleanup; leaving it alive would cancel
                // later, unrelated prompts.
                this._graphicsDisposeToken = this.TargetedGraphicsPaneViewModel.EventManager.Register(GraphicsPaneEvent.Dispose, (info) =>
                {
                    Facade.PromptingManager.CancelPrompt();
                });

                var targetedGraphicsPane = this.TargetedGraphicsPaneViewModel.GraphicsPane;
                // These three saved values are put back on the pane in OnCleanup, so they must be
                // read before the pane is given this step's features.
                this._savedMouseOverSettings = targetedGraphicsPane.MouseOverSelectionModeFeatures;
                this._savedMouseClickSettings = targetedGraphicsPane.MouseClickSelectionModeFeatures;
                this._savedGeometrySelectSettings = targetedGraphicsPane.GeomSelectionModeFeatures;

                // Each feature property builds a new object on every read, so the pane gets its
                // own instance.
                targetedGraphicsPane.MouseOverSelectionModeFeatures = this.MouseOverSelectionFeatures;
                targetedGraphicsPane.MouseClickSelectionModeFeatures = this.MouseClickSelectionFeatures;
                targetedGraphicsPane.GeomSelectionModeFeatures = this.MouseGeomSelectionFeatures;

                using (new TimeObserver("Beginning selection step"))
                {
                    await OnBegin();
                }
                // If StepComplete was called while OnBegin ran, the step has already finished and
                // the rest of the setup is skipped.
                if (complete)
                    return;

                // Deselect things not handled by the initial prompting step
                var selMgr = Facade.SelectionManager;
                using (new TimeObserver("Deselecting all"))
                {
                    // The Prompting source marks this as prompt-driven, so existing selections
                    // start out empty for this step.
                    await selMgr.DeselectAll(SelectionSource.Prompting);
                }

                if (!AllowMultipleSelection)
                {
                    selMgr.SelectionMode = SelectionMode.Single;
                }
                // Selectability is worked out over AllToyViewModels only after the facade's
                // building change queue has caught up.
                await Facade.WaitForBuildingChangeQueueToCatchUp();

                // Must run before the hover replay below, because OnHoverEnter highlights a toy
                // only when its IsSelectable flag is set.
                ValidateSelectableItems();
                // Replays mouse-over at the cursor's current position, so the item already under
                // the pointer is handled without the mouse having to move.
                targetedGraphicsPane.DoMouseOverSelectionAtCurrentMousePos();
                if (CurrentMouseOver != null)
                {
                    this.OnHoverEnter(CurrentMouseOver.Item, CurrentMouseOver.Source);
                }
                string standardPrompt = PromptText;
                if (standardPrompt != null)
                    await CursorManager.OverrideCursorForPrompting("StandardPromptCursor", standardPrompt);

                // We are in a step where we should not be able to switch modes if AllowedSelectionModes is Component
                // So let's lock it down!
                if (AllowedSelectionModes > SelectionModes.Object)
                {
                    Settings.ApplicationRuntimeState.Instance.InComponentEdit = true;
                    Settings.ApplicationRuntimeState.Instance.CanUserChangeSelectionMode = false;
                }
                else
                {
                    Settings.ApplicationRuntimeState.Instance.InComponentEdit = false;
                    Settings.ApplicationRuntimeState.Instance.CanUserChangeSelectionMode = false;
                }

                // when we select a single item and thats it we don't need to be in polyselect or boxselect
                if (!AllowMultipleSelection)
                {
                    Tools.SelectMode = SelectionToolMode.SelectionTool;
                    Tools.CanPolySelect = false;
                    targetedGraphicsPane.EnablePolySelect = false;
                    targetedGraphicsPane.EnableBoxSelect = false;
                }
            }
        }

        protected virtual AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.None;
        protected virtual AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.None;
        /// <summary>
        /// Reads the application setting on each access; both behavior sets default to None unless
        /// a subclass overrides them.
        /// </summary>
        public AmbiguityResolutionBehavior CurrentSettings => Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.AdvancedPromptingEnabled ? this.AdvancedPromptingBehaviors : this.BasicPromptingBehaviors;

        /// <summary>
        /// Runs over all toy view models in parallel, so IsSelectable overrides can be called at
        /// the same time from several threads. A toy that is not selectable by itself still counts
        /// as selectable when any toy produced by the ambiguity resolver's pre-selection transform
        /// has a non-null view model that is selectable. Only directly selectable toys get a
        /// graphics update request.
        /// </summary>
        public void ValidateSelectableItems()
        {
            using (new TimeObserver("Validating selectable items"))
            {
                Parallel.ForEach(Facade.AllToyViewModels, toyVm =>
                {
                    toyVm.IsSelectable = this.IsSelectable(toyVm);
                    if (toyVm.IsSelectable)
                    {
                        this.Facade.RequestGraphicsUpdateForObjects(toyVm.Yield());
                    }
                    else
                    {
                        var preSelection = AmbiguityResolver.PreSelectionTransformer(((IExposeToy)toyVm).GetToy(), this.Facade);
                        toyVm.IsSelectable = preSelection.Select(t => t.GetViewModel(this.Facade)).Where(vm => null != vm).Any(this.IsSelectable);
                    }
                });
            }
        }

        /// <summary>
        /// Dispatches by runtime type to the typed overloads below; the IToyViewModel case calls
        /// the public overload, not this method again. Any other type, and null, gives false.
        /// </summary>
        public bool IsSelectable(object candidate)
        {
            switch (candidate)
            {
                case IToyViewModel toyViewModel:
                    return IsSelectable(toyViewModel);
                case CadComponentSelection cadSelection:
                    return IsSelectable(cadSelection);
                case CloudSelection cloudSelection:
                    return IsSelectable(cloudSelection);
                case MeshSelection meshSelection:
                    return IsSelectable(meshSelection);
                case VectorSelection vectorSelection:
                    return IsSelectable(vectorSelection);
                case CrossSectionCutToySplineSelection splineSelection:
                    return IsSelectable(splineSelection);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps the toy's type to its component flag; a CloudToy, for example, is valid only when
        /// AllowedSelectionModes includes CloudComponent. Any other toy type gives false.
        /// </summary>
        public virtual bool IsToyValidForComponentSelection(Toy toy)
        {
            switch (toy)
            {
                case CADToy _:
                    return this.AllowedSelectionModes.HasFlag(SelectionModes.CADComponent);
                case VectorGroupToy _:
                    return this.AllowedSelectionModes.HasFlag(SelectionModes.VectorComponent);
                case CloudToy _:
                    return this.AllowedSelectionModes.HasFlag(SelectionModes.CloudComponent);
                case MeshToy _:
                    return this.AllowedSelectionModes.HasFlag(SelectionModes.MeshComponent);
                case CrossSectionCutToy _:
                    return this.AllowedSelectionModes.HasFlag(SelectionModes.CrossSectionCutComponent);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Every overload defaults to false, so nothing can be picked until a subclass overrides
        /// the kinds it accepts.
        /// </summary>
        public virtual bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            return false;
        }

        protected virtual bool IsSelectable(CadComponentSelection cadSelection)
        {
            return false;
        }

        protected virtual bool IsSelectable(CloudSelection cloudSelection)
        {
            return false;
        }

        protected virtual bool IsSelectable(MeshSelection meshSelection)
        {
            return false;
        }
        protected virtual bool IsSelectable(VectorSelection vectorSelection)
        {
            return false;
        }

        protected virtual bool IsSelectable(CrossSectionCutToySplineSelection splineSelection)
        {
            return false;
        }

        #endregion

        protected Interfaces.Graphics.ICadHelper CadHelper => Facade?.CadHelper;

        public async Task Selected(IEnumerable<object> candidates, SelectionSource source)
        {
            // Materialized once, so the candidates sequence is enumerated only a single time.
            List<object> listOfAllCandidates = candidates.ToList();
            List<object> transformedFromPreview = await PreviewSelection(listOfAllCandidates, source);
            // A null or empty preview ends the call without completing, so the step stays active
            // and waits for another pick.
            if (transformedFromPreview is null || !transformedFromPreview.Any())
            {
                // we are no longer part of the selection.
                // don't call OnSelected and just return.
                return;
            }
            // The prompt cursor is cleared before OnSelected runs.
            CursorManager?.ClearCursorOverride();
            IEnumerable<IPromptStep> newSteps = await OnSelected(transformedFromPreview, source);

            // remove the created component selection from the
            // selected items list so that the selections are in sync with the
            // graphics panes.
            Facade.SelectionManager.RemoveFromComponentSelection(transformedFromPreview.OfType<IComponentSelection>().ToList());

            // Whatever OnSelected returned is discarded in favor of one copy of this step.
            if (this.RepeatAfterSelection)
            {
                newSteps = new List<IPromptStep>()
                {
                    this.MakeCopy()
                };
            }

            // Goes through the once-only wrapper that Begin installed, so a repeat call after
            // completion has no effect.
            await this.StepComplete(newSteps);
        }

        public virtual bool UndoOneCommandAtATime => false;

        /// <summary>
        /// By default every candidate passes through unchanged; an override can change the list or
        /// return an empty one to cancel the pick.
        /// </summary>
        protected virtual async Task<List<object>> PreviewSelection(List<object> candidates, SelectionSource source)
        {
            return candidates;
        }

        public virtual void OnIntermediateSelection(List<object> selectedObjects, SelectionSource source)
        {
        }

        /// <summary>
        /// The default returns null, so unless RepeatAfterSelection is set, StepComplete receives
        /// null as the next steps.
        /// </summary>
        protected virtual async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            return null;
        }

        /// <summary>
        /// Begin installs these three feature sets on the pane. Each default enables point
        /// selection and turns every extra option off.
        /// </summary>
        public virtual SelectionModeFeatures MouseOverSelectionFeatures => new SelectionModeFeatures
        {
            Enabled = true,
            PointSelection = true,
            CloudSelectionReturnIndividualPoints = false,
            GeomExtract = false,
            GeomExtractSlotSearch = false,
            OnFaceSelectionExtractClosestEdgePoint = false,
            SelectedPointAndNormalOnCADModelUseExactGeometry = false,
            OnlySelectDraggableEntities = false,
            MeshGetClosestVertex = false,
            IgnoreCADEdges = false
        };

        public virtual SelectionModeFeatures MouseClickSelectionFeatures => new SelectionModeFeatures
        {
            Enabled = true,
            PointSelection = true,
            CloudSelectionReturnIndividualPoints = false,
            GeomExtract = false,
            GeomExtractSlotSearch = false,
            OnFaceSelectionExtractClosestEdgePoint = false,
            SelectedPointAndNormalOnCADModelUseExactGeometry = false,
            OnlySelectDraggableEntities = false,
            MeshGetClosestVertex = false,
            IgnoreCADEdges = false
        };

        public virtual SelectionModeFeatures MouseGeomSelectionFeatures => new SelectionModeFeatures
        {
            Enabled = true,
            PointSelection = true,
            CloudSelectionReturnIndividualPoints = false,
            GeomExtract = false,
            GeomExtractSlotSearch = false,
            OnFaceSelectionExtractClosestEdgePoint = false,
            SelectedPointAndNormalOnCADModelUseExactGeometry = false,
            OnlySelectDraggableEntities = false,
            MeshGetClosestVertex = false,
            IgnoreCADEdges = false
        };

        /// <summary>
        /// Records the item passed to OnHoverEnter and where it came from, so OnCleanup knows which
        /// highlight to remove.
        /// </summary>
        public class MouseOverDetails
        {
            public MouseOverDetails(object item, SelectionSource source)
            {
                this.Item = item;
                this.Source = source;
            }
            public object Item { get; set; }

            public SelectionSource Source { get; set; }
        }
        /// <summary>
        /// Set by OnHoverEnter for every item, selectable or not; OnHoverLeave leaves it as is, and
        /// only OnCleanup clears it.
        /// </summary>
        public MouseOverDetails CurrentMouseOver { get; set; }

        private SelectionModeFeatures _savedMouseOverSettings;
        private SelectionModeFeatures _savedMouseClickSettings;
        private SelectionModeFeatures _savedGeometrySelectSettings;
        /// <summary>
        /// The registration made in Begin; it is disposed at the end of OnCleanup.
        /// </summary>
        IDisposable _graphicsDisposeToken;
        private SelectionMode _startSelectionMode;

        public virtual IGraphicsPaneViewModel TargetedGraphicsPaneViewModel { get; private set; }
        /// <summary>
        /// Only the first matching branch runs. A toy view model is highlighted only when its
        /// IsSelectable flag, set by ValidateSelectableItems, is true and its toy is connected.
        /// </summary>
        public void OnHoverEnter(object item, SelectionSource source)
        {
            CurrentMouseOver = new MouseOverDetails(item, source);
            if (item is IToyViewModel toyViewModel && toyViewModel.IsSelectable && !toyViewModel.GetToy().IsDisconnected())
            {
                //Selection details can only be set on selectable things. Don't put this in the parent.
                toyViewModel.SetGraphicallyHighlighted(true);
                OnMouseEnter(toyViewModel);
            }
            else if (item is VectorSelection vectorItem && IsSelectable(vectorItem))
            {
                OnMouseEnter(vectorItem);
                if (this.Facade.ViewModelForToy(vectorItem.VectorToy) is VectorGroupToyViewModel vectorToy)
                {
                    vectorToy.VectorHighlightList.Clear();
                    // The highlight list is replaced rather than added to: with selected indices 2
                    // and 5, the list ends up holding exactly 2 and 5.
                    vectorToy.VectorHighlightList.UnionWith(vectorItem.SelectedIndicies.Select(Convert.ToInt32));
                    this.TargetedGraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(vectorToy.Yield(), 999);
                }
            }
            else if (item is CrossSectionCutToySplineSelection splineItem && IsSelectable(splineItem))
            {
                OnMouseEnter(splineItem);
                if (this.Facade.ViewModelForToy(splineItem.CutToy) is CrossSectionCutToyViewModel cscToy)
                {
                    cscToy.SplineHighlightList.Clear();
                    cscToy.SplineHighlightList.UnionWith(splineItem.SelectedIndicies.Select(Convert.ToInt32));
                    this.TargetedGraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(cscToy.Yield(), 999);
                }
            }
            else if (item is CadComponentSelection cadInfo && IsSelectable(cadInfo))
            {
                // The hook's return value decides the highlight: null stops here, a
                // CadComponentSelection highlights its component, and a LocationOnCADMarker
                // updates the mouse-over target only when ShowOnMouseOver is set. With the default
                // hook the candidate itself is returned, so its component gets highlighted.
                object onMouseEnterReturnData = OnMouseEnter(cadInfo);
                if (onMouseEnterReturnData == null)
                    return;
                switch (onMouseEnterReturnData)
                {
                    case CadComponentSelection cadComponentInfo:
                        this.CadHelper.HighlightCad(cadComponentInfo.ComponentInfo);
                        break;
                    case LocationOnCADMarker location:
                        if (location.ShowOnMouseOver)
                            this.CadHelper.UpdateMouseOverTarget(location);
                        break;
                }
            }
        }

        protected virtual void OnMouseEnter(IToyViewModel toyViewModel)
        {
        }

        protected virtual object OnMouseEnter(CadComponentSelection candidate)
        {
            return candidate;
        }

        protected virtual void OnMouseEnter(VectorSelection vectorItem)
        {
        }

        protected virtual void OnMouseEnter(CrossSectionCutToySplineSelection splineItem)
        {
        }

        /// <summary>
        /// Calls only the loiter hooks, never the highlight lists. The toy branch checks the
        /// IsSelectable flag but not whether the toy is disconnected.
        /// </summary>
        public void OnHoverLoiter(object item, SelectionSource source)
        {
            // When the cursor keeps moving, we do nothing, well almost nothing.
            // When the cursor comes to rest somewhere, we start loitering.
            // We should assume that when entering the loiter state that we are valid and selectable and just do what we need to do in OnMouseLoiter
            if (item is IToyViewModel toyViewModel && toyViewModel.IsSelectable)
            {
                OnMouseLoiter(toyViewModel);
            }
            else if (item is VectorSelection vectorItem && IsSelectable(vectorItem))
            {
                OnMouseLoiter(vectorItem);
            }
            else if (item is CrossSectionCutToySplineSelection splineItem && IsSelectable(splineItem))
            {
                OnMouseLoiter(splineItem);
            }
            else if (item is CadComponentSelection cadInfo && IsSelectable(cadInfo))
            {
                // Only a LocationOnCADMarker result is acted on. The default hook returns the
                // candidate, which matches no case, so by default nothing happens.
                object onLoiterReturnData = OnMouseLoiter(cadInfo);
                if (onLoiterReturnData == null)
                    return;
                switch (onLoiterReturnData)
                {
                    case LocationOnCADMarker location:
                        if (location.ShowOnMouseOver)
                            this.CadHelper.UpdateMouseOverTarget(location);
                        break;
                }
            }
        }

        protected virtual void OnMouseLoiter(IToyViewModel toyViewModel)
        {
        }

        protected virtual object OnMouseLoiter(CadComponentSelection candidate)
        {
            return candidate;
        }

        protected virtual void OnMouseLoiter(VectorSelection vectorItem)
        {
        }

        protected virtual void OnMouseLoiter(CrossSectionCutToySplineSelection splineItem)
        {
        }

        /// <summary>
        /// A toy view model is unhighlighted only while its flag is still set. The CAD, vector and
        /// spline branches clear their highlights without checking selectability.
        /// </summary>
        public void OnHoverLeave(object item)
        {
            if (item is IToyViewModel toyViewModel && toyViewModel.IsSelectable)
            {
                toyViewModel.SetGraphicallyHighlighted(false);
                OnMouseLeave(toyViewModel);
            }
            else if (item is CadComponentSelection cadInfo)
            {
                ClearCadComponentHighlights(cadInfo);
                OnMouseLeave(cadInfo);
            }
            else if (item is VectorSelection vectorItem)
            {
                ClearVectorComponentHighlights(vectorItem);
                OnMouseLeave(vectorItem);
            }
            else if (item is CrossSectionCutToySplineSelection splineItem)
            {
                ClearSplineComponentHighlights(splineItem);
                OnMouseLeave(splineItem);
            }
        }

        protected virtual void OnMouseLeave(VectorSelection vectorItem)
        {
        }

        protected virtual void OnMouseLeave(CrossSectionCutToySplineSelection splineItem)
        {
        }

        protected virtual void OnMouseLeave(IToyViewModel tvm)
        {
        }

        protected virtual void OnMouseLeave(CadComponentSelection cadInfo)
        {
        }

        /// <summary>
        /// Clears all CAD highlight and mouse-over target state through CadHelper, not just the
        /// given component's.
        /// </summary>
        private void ClearCadComponentHighlights(CadComponentSelection cadComponent)
        {
            this.CadHelper.ClearHighlight();
            this.CadHelper.ClearMouseOverTarget();
        }

        /// <summary>
        /// Does nothing when the facade has no VectorGroupToyViewModel for the toy; otherwise it
        /// empties the list and redraws that toy.
        /// </summary>
        private void ClearVectorComponentHighlights(VectorSelection vec)
        {
            if (this.Facade.ViewModelForToy(vec.VectorToy) is VectorGroupToyViewModel vvm)
            {
                vvm.VectorHighlightList.Clear();
                this.TargetedGraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(vvm.Yield(), 999);
            }
        }

        /// <summary>
        /// Does nothing when the facade has no CrossSectionCutToyViewModel for the cut toy;
        /// otherwise it empties the list and redraws.
        /// </summary>
        private void ClearSplineComponentHighlights(CrossSectionCutToySplineSelection spline)
        {
            if (this.Facade.ViewModelForToy(spline.CutToy) is CrossSectionCutToyViewModel cviewModel)
            {
                cviewModel.SplineHighlightList.Clear();
                this.TargetedGraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(cviewModel.Yield(), 999);
            }
        }

        protected override void OnCleanup()
        {
            base.OnCleanup();
            // Puts back the mode saved in Begin, undoing any switch to single selection.
            Facade.SelectionManager.SelectionMode = this._startSelectionMode;
            if (CurrentMouseOver != null)
            {
                // A disconnected toy is skipped here, just as OnHoverEnter never highlights one.
                if (CurrentMouseOver.Item is IToyViewModel toyViewModel && !(toyViewModel.GetToy().IsDisconnected()))
                {
                    toyViewModel.SetGraphicallyHighlighted(false);
                }
                else if (CurrentMouseOver.Item is CadComponentSelection cadComponent)
                {
                    ClearCadComponentHighlights(cadComponent);
                }
                else if (CurrentMouseOver.Item is VectorSelection vec)
                {
                    ClearVectorComponentHighlights(vec);
                }
                else if (CurrentMouseOver.Item is CrossSectionCutToySplineSelection spline)
                {
                    ClearSplineComponentHighlights(spline);
                }

                // Cleared so that a later cleanup or hover does not act on this item again.
                CurrentMouseOver = null;
            }

            // When we are all done with selection, only then can we let the user change modes
            Settings.ApplicationRuntimeState.Instance.InComponentEdit = false;
            Settings.ApplicationRuntimeState.Instance.CanUserChangeSelectionMode = true;
            //depending on which type of prompt we are using we want this to change, so we set in begin, not in the constructor.
            Tools.CanPolySelect = true;

            var targetedGraphicsPane = this.TargetedGraphicsPaneViewModel.GraphicsPane;
            // Restores the pane features Begin saved. Poly select follows the tool's current mode,
            // while box select is always turned back on.
            targetedGraphicsPane.MouseOverSelectionModeFeatures = this._savedMouseOverSettings;
            targetedGraphicsPane.MouseClickSelectionModeFeatures = this._savedMouseClickSettings;
            targetedGraphicsPane.GeomSelectionModeFeatures = this._savedGeometrySelectSettings;
            targetedGraphicsPane.EnablePolySelect = Tools.SelectMode == SelectionToolMode.PolyLassoTool;
            targetedGraphicsPane.EnableBoxSelect = true;


            // Disposed last so that disposing the pane no longer cancels prompts after this one;
            // the null check covers a registration that was never made.
            this._graphicsDisposeToken?.Dispose();
        }
    }
}
