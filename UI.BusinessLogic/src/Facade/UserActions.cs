/*
 * Builds one instance of every user action against a shared facade and exposes each through a
 * get-only property. Once all are assigned, the constructor reflects over those properties to
 * collect the subscribing ones into a list. A culture-changed registration walks that list to
 * notify each action. Disposal ends that registration, then disposes each listed action, then runs
 * the base view model's cleanup. The constructor's order matters: every property must be set
 * before the observer is registered and the list is built, and no code here changes the list
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using UI.Settings;
using UI.Injection;
using UI.BusinessLogic.Commands.AlignmentUserActions;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.Commands.DimensionUserActions;
using GARSALIA.Core;

namespace UI.BusinessLogic.Facade 
{
    /// <summary>
    /// Creates every user action against one facade, forwards culture changes to them and disposes
    /// them with this object.
    /// </summary>
    public class UserActions : GarsaliaLightVmBase, IUserActions, IDisposable
    {
        /// <summary>
        /// Registration handle returned by Globals.CultureChangedEvent.Register; disposing it in
        /// OnDispose detaches the culture callback so it no longer walks _allUserActions.
        /// </summary>
        private IDisposable _languageObserver;
        /// <summary>
        /// Holds only actions whose runtime object implements ISubscribingUserAction, whatever type
        /// the property declares. Menu actions and ImportCADUserAction are therefore included only
        /// if their classes implement it.
        /// </summary>
        private readonly List<ISubscribingUserAction> _allUserActions;

        /// <summary>
        /// Clipboard actions take the facade as a constructor argument, so they can use it while
        /// they are being constructed, unlike actions whose Facade is set by an object initializer.
        /// </summary>
        public IMenuUserAction CutToClipboardUserAction { get; }
        public IMenuUserAction CopyToClipboardUserAction { get; }
        public IMenuUserAction PasteFromClipboardUserAction { get; }
        public IMenuUserAction ClearClipboardUserAction { get; }

        public IMenuUserAction SelectAllUserAction { get; }
        public IMenuUserAction DeselectAllUserAction { get; }
        public IMenuUserAction DeleteSelectedObjectsUserAction { get; }
        public IMenuUserAction DeleteCloudPointsUserAction { get; }
        public IMenuUserAction GroupUserAction { get; }
        public IMenuUserAction UngroupUserAction { get; }

        public IMenuUserAction OpenFileUserAction { get; }
        public IMenuUserAction OpenAndRebuildFileUserAction { get; }
        public IMenuUserAction OpenRecentUserAction { get; }
        public IMenuUserAction OpenImportRecentUserAction { get; }
        /// <summary>
        /// Although declared as menu actions, PushToCriteriaPanel, MakeOffsetCopies, ForceRefresh,
        /// OnThingChangeSelectedToysAndSweep and MakeCloudFromCloudPoints get the facade through a
        /// Facade initializer rather than a constructor argument, so the same interface is built in
        /// two ways here.
        /// </summary>
        public IMenuUserAction PushToCriteriaPanelUserAction { get; }
        public IMenuUserAction RemoveUnMeasuredFeaturesUserAction { get; }
        public IMenuUserAction MakeOffsetCopiesUserAction { get; }
        public IMenuUserAction ForceRefreshUserAction { get; }
        public IMenuUserAction OnThingChangeSelectedToysAndSweepUserAction { get; }
        public IMenuUserAction MakeCloudFromCloudPointsUserAction { get; }
        public IMenuUserAction InvertCloudSelectionUserAction { get; }

        /// <summary>
        /// Declared with the broadest interface in this class, so only the object's runtime class
        /// decides whether the scan includes it.
        /// </summary>
        public IUserAction ImportCADUserAction { get; }
        /// <summary>
        /// Every property declared as ISubscribingUserAction is given a new, non-null object in the
        /// constructor, so the scan's "as" conversion always succeeds for it. These actions
        /// therefore always end up in _allUserActions, are told about culture changes and are
        /// disposed with this object.
        /// </summary>
        public ISubscribingUserAction ReverseCadFacesUserAction { get; }
        public ISubscribingUserAction DeleteCadFacesUserAction { get; }
        public ISubscribingUserAction CreateCadFromFacesUserAction { get; }
        public ISubscribingUserAction ExtractMultipleFeaturesFromCadUserAction { get; }
        public ISubscribingUserAction PushToPropertiesPanelUserAction { get; }
        public ISubscribingUserAction AddScaleBarUserAction { get; }
        public ISubscribingUserAction AddCalloutUserAction { get; }
        public ISubscribingUserAction AddRegionalCalloutUserAction { get; }

        public ISubscribingUserAction CreateReportUserAction { get; }
        public ISubscribingUserAction AddCrossSectionUserAction { get; }
        public ISubscribingUserAction AddQuickDrawingUserAction { get; }
        public ISubscribingUserAction AddDrawingUserAction { get; }
        public ISubscribingUserAction AddTitlePageUserAction { get; }
        public ISubscribingUserAction LoadTitlePageUserAction { get; }
        public ISubscribingUserAction AddPageLayoutUserAction { get; }
        public ISubscribingUserAction LoadPageLayoutUserAction { get; }
        public ISubscribingUserAction RemeasureAllUserAction { get; }
        public ISubscribingUserAction ExtractFromCadUserAction { get; }
        public ISubscribingUserAction ExtractFromCloudUserAction { get; }
        public ISubscribingUserAction AddRelationshipAlignUserAction { get; }
        public ISubscribingUserAction AddQuickAlignUserAction { get; }
        public ISubscribingUserAction AddRpsAlignUserAction { get; }
        public ISubscribingUserAction AddFrameAlignUserAction { get; }
        public ISubscribingUserAction AddBestFitPtsToPtsAlignUserAction { get; }
        public ISubscribingUserAction AddCloudToCADUserAction { get; }
        public ISubscribingUserAction AddCloudToCloudAlignUserAction { get; }
        public ISubscribingUserAction AddNetworkAlignUserAction { get; }
        public ISubscribingUserAction AddLinearDimensionUserAction { get; }
        public ISubscribingUserAction AddAngularDimensionUserAction { get; }
        public ISubscribingUserAction AddCircularPatternDimensionToyUserAction { get; }
        public ISubscribingUserAction AddComparisonUserAction { get; }
        public ISubscribingUserAction AddDriftCheckUserAction { get; }
        public ISubscribingUserAction AddAutomeasureUserAction { get; }
        public ISubscribingUserAction AddFrameWizardUserAction { get; }
        public ISubscribingUserAction AddPointGroupOperatorUserAction { get; }
        public ISubscribingUserAction MergeCloudsUserAction { get; }
        public ISubscribingUserAction AddWatchWindowUserAction { get; }
        public ISubscribingUserAction PointInstrumentUserAction { get; }
        public ISubscribingUserAction QuickComparisonUserAction { get; }
        public ISubscribingUserAction CreatePatternUserAction { get; }
        public ISubscribingUserAction AddMeshMakerUserAction { get; }

        /// <summary>
        /// Every action must be assigned before the reflection scan at the end. Until then the
        /// get-only properties read as null and would be left out of the list.
        /// </summary>
        public UserActions(IFacade facade)
        {
            // The facade is passed to the constructor here, whereas the CAD face actions below
            // receive it through their Facade property.
            ImportCADUserAction = new ImportCADUserAction(facade);

            // With an object initializer, the action's constructor runs before Facade is assigned,
            // so any code in that constructor sees no facade yet. The facade is only available
            // once the initializer has finished.
            ReverseCadFacesUserAction = new ReverseCadFacesUserAction { Facade = facade };

            DeleteCadFacesUserAction = new DeleteCadFacesUserAction { Facade = facade };

            CreateCadFromFacesUserAction = new CreateCadFromFacesUserAction { Facade = facade };

            ExtractMultipleFeaturesFromCadUserAction = new ExtractMultipleFeaturesFromCadUserAction() { Facade = facade };

            AddScaleBarUserAction = new AddScaleBarUserAction() { Facade = facade };
            AddCalloutUserAction = new AddCalloutUserAction() { Facade = facade };
            AddRegionalCalloutUserAction = new AddRegionalCalloutUserAction() { Facade = facade };

            CutToClipboardUserAction = new CutToClipboardUserAction(facade);
            CopyToClipboardUserAction = new CopyToClipboardUserAction(facade);
            PasteFromClipboardUserAction = new PasteFromClipboardUserAction(facade);
            ClearClipboardUserAction = new ClearClipboardUserAction(facade);

            SelectAllUserAction = new SelectAllUserAction(facade);
            DeselectAllUserAction = new DeselectAllUserAction(facade);
            DeleteSelectedObjectsUserAction = new DeleteSelectedObjectsUserAction(facade);
            DeleteCloudPointsUserAction = new DeleteCloudPointsUserAction(facade);
            GroupUserAction = new GroupUserAction(facade);
            UngroupUserAction = new UngroupUserAction(facade);

            OpenFileUserAction = new OpenFileUserAction(facade);
            OpenAndRebuildFileUserAction = new OpenAndRebuildFileUserAction(facade);
            // These two recent-file actions receive no facade.
            OpenRecentUserAction = new OpenRecentUserAction();
            OpenImportRecentUserAction = new ImportRecentUserAction();
            PushToPropertiesPanelUserAction = new PushToPropertiesPanelUserAction { Facade = facade };
            PushToCriteriaPanelUserAction = new PushToCriteriaPanelUserAction { Facade = facade };

            CreateReportUserAction = new CreateReportUserAction { Facade = facade };
            AddCrossSectionUserAction = new AddCrossSectionUserAction() { Facade = facade };
            // The four drawing entries are the same action class and differ only in their
            // NewDrawingSettings: quick standard, standard, title page and page layout.
            AddQuickDrawingUserAction = new AddDrawingUserAction(new NewDrawingSettings { DrawingType = DrawingType.Drawing, QuickDrawing = true }) { Facade = facade };
            AddDrawingUserAction = new AddDrawingUserAction(new NewDrawingSettings { DrawingType = DrawingType.Drawing }) { Facade = facade };
            AddTitlePageUserAction = new AddDrawingUserAction(new NewDrawingSettings { DrawingType = DrawingType.TitlePage }) { Facade = facade };
            // Loading a title page uses its own action class, while adding one reuses
            // AddDrawingUserAction with DrawingType.TitlePage.
            LoadTitlePageUserAction = new LoadTitlePageUserAction { Facade = facade };
            AddPageLayoutUserAction = new AddDrawingUserAction(new NewDrawingSettings { DrawingType = DrawingType.PageTemplate }) { Facade = facade };
            // Page layouts follow the same pattern: AddPageLayoutUserAction is an
            // AddDrawingUserAction with DrawingType.PageTemplate, and loading one uses a separate
            // class.
            LoadPageLayoutUserAction = new LoadPageLayoutUserAction { Facade = facade };

            RemeasureAllUserAction = new RemeasureAllUserAction() { Facade = facade };
            ExtractFromCadUserAction = new ExtractFromCadUserAction() { Facade = facade };
            ExtractFromCloudUserAction = new ExtractFromCloudUserAction() { Facade = facade };

            AddQuickAlignUserAction = new AddQuickAlignUserAction { Facade = facade };
            // Several properties here are backed by classes with different names, so search by
            // property name when tracing a menu entry.
            AddRelationshipAlignUserAction = new AddRelationshipAlignmentUserAction { Facade = facade };
            AddRpsAlignUserAction = new AddRpsAlignUserAction { Facade = facade };
            AddFrameAlignUserAction = new AddFrameAlignUserAction { Facade = facade };
            AddBestFitPtsToPtsAlignUserAction = new AddBestFitPtsToPtsAlignUserAction() { Facade = facade };
            AddCloudToCADUserAction = new AddCloudToCADAlignmentUserAction() { Facade = facade };
            AddCloudToCloudAlignUserAction = new PerformCloudToCloudAlignmentUserAction() { Facade = facade };
            AddNetworkAlignUserAction = new AddNetworkAlignmentUserAction() { Facade = facade };
            
            AddLinearDimensionUserAction = new AddLinearDimensionUserAction() { Facade = facade };
            AddAngularDimensionUserAction = new AddAngularDimensionUserAction() { Facade = facade };
            AddCircularPatternDimensionToyUserAction = new AddCircularPatternDimensionToyUserAction() { Facade = facade };
            AddComparisonUserAction = new AddComparisonUserAction() { Facade = facade };
            
            // Like most menu actions, this one receives the facade through its constructor, even
            // though it sits among actions that use the Facade initializer.
            RemoveUnMeasuredFeaturesUserAction = new RemoveUnMeasuredFeaturesUserAction(facade);

            AddDriftCheckUserAction = new AddDriftCheckUserAction() { Facade = facade };
            AddAutomeasureUserAction = new AddAutomeasureUserAction() { Facade = facade };

            MakeOffsetCopiesUserAction = new MakeOffsetCopiesUserAction() { Facade = facade };

            AddFrameWizardUserAction = new AddFrameWizardUserAction() { Facade = facade }; 
            
            PointInstrumentUserAction = new PointInstrumentUserAction() { Facade = facade };
            AddPointGroupOperatorUserAction = new AddPointProjectorUserAction() { Facade = facade };
            MergeCloudsUserAction = new MergeCloudsUserAction() { Facade = facade };

            ForceRefreshUserAction = new ForceRefreshUserAction() { Facade = facade };
            OnThingChangeSelectedToysAndSweepUserAction = new OnThingChangeSelectedToysAndSweepUserAction() { Facade = facade };

            AddWatchWindowUserAction = new AddWatchWindowUserAction() { Facade = facade };
            QuickComparisonUserAction = new QuickComparisonUserAction() { Facade = facade };

            CreatePatternUserAction = new CreatePatternUserAction() { Facade = facade };

            AddMeshMakerUserAction = new AddMeshMakerUserAction() { Facade = facade };

            MakeCloudFromCloudPointsUserAction = new MakeCloudFromCloudPointsUserAction { Facade = facade };
            // Last property assignment. A new action property added to the class must be assigned
            // on or above this point to be part of the culture and dispose handling.
            InvertCloudSelectionUserAction = new InvertCloudSelectionUserAction(facade);
            // The observer reads _allUserActions only when the event fires, so it sees the list
            // built below even though it is registered first.
            CreateObservers(facade);

            // Scans the runtime type's public properties, so a derived class's properties are
            // picked up too. Reflection gives no fixed property order, so culture-change and
            // dispose order across actions is unspecified.
            _allUserActions = GetType()
                .GetProperties()
                .Where(p => p.CanRead)
                .Select(p => new { i = p, value = p.GetValue(this) as ISubscribingUserAction })
                .Where(a => a.value != null)
                .Select(v => v.value)
                .ToList();
        }

        /// <summary>
        /// Registers the culture callback and stores the returned handle in _languageObserver so
        /// OnDispose can remove it.
        /// </summary>
        private void CreateObservers(IFacade facade)
        {
            // The event's argument is discarded, and each action is only told that the culture
            // changed. Each element is cast directly to ICultureChanged, so the callback assumes
            // every listed action implements that interface. The list is read at call time, so an
            // event raised after construction uses the final list.
            _languageObserver = Globals.CultureChangedEvent.Register(
                observer: _ => _allUserActions.ForEach(p =>
                {
                    ((ICultureChanged)p)?.OnCultureChanged();
                }));
        }

        /// <summary>
        /// The culture observer is disposed first so that no culture callback reaches an action
        /// that has already been disposed.
        /// </summary>
        protected override void OnDispose()
        {
            // The null-conditional call means disposal does not throw if no registration handle
            // was stored.
            _languageObserver?.Dispose();
            // Only the subscribing actions in the list are disposed here.
            _allUserActions.ForEach(p =>
            {
                // ForEach stops at the first exception. If one action's Dispose throws, the
                // remaining actions are not disposed and base.OnDispose is not reached.
                p.Dispose();
            });
            // Base cleanup runs last, after both the culture registration and the actions have
            // been released.
            base.OnDispose();
        }
    }
}
