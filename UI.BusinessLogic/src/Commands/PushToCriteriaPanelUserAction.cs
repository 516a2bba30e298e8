/*
 * Turns the context's toy view models into criteria and loads them into the criteria panel, and
 * loads the selection into the property panel, opening a panel when none exists yet. The criteria
 * action runs the same conversion to decide whether it is enabled and again when it pushes, so it
 * is offered only when at least one criterion results. The combined action fetches the criteria
 * action from the facade's user action list and calls it with forceOpen false, so criteria are
 * loaded only into a panel that is already open. The properties-only action declares a selection
 * subscription to its base class.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class PushToCriteriaPanelUserAction : UserAction, IMenuUserAction
    {
        /// <summary>
        /// Collects the candidates as a HashSet, so a criterion reached twice is added once; for
        /// example, a criterion that is selected directly and also lies inside a selected folder.
        /// View models matching neither case are skipped, and empty input gives an empty set.
        /// </summary>
        private HashSet<ICriteria> TransformCandidatesForCriteriaPanel(IEnumerable<IToyViewModel> original)
        {
            var ret = new HashSet<ICriteria>();
            foreach (var vm in original)
            {
                // transform candidates to criteria, if they are not already
                switch (vm)
                {
                    // This case is tested first, so a view model that is itself a criterion is
                    // added as is and is never searched as a building or a folder.
                    case ICriteria c:
                        ret.Add(c);
                        break;
                    case IExposeToy exposeToy:
                    {
                        // so maybe it is building
                        var candidate = (exposeToy.GetToy() as MetrologyBuildingToy)
                            ?.GetConstructionForWhichIAmTheNominalOrActual().GetViewModel();
                        // The null-conditional leaves candidate null when the exposed toy is not a
                        // MetrologyBuildingToy, and this test then fails; otherwise the view model
                        // of the construction the building belongs to is added if it is a
                        // criterion.
                        if (candidate is ICriteria c)
                        {
                            ret.Add(c);
                        }

                        // so maybe it is folder, add all compatible child toys of type criteria
                        if (vm is FolderToyViewModel folder)
                        {
                            // Runs independently of the building check, so one view model can
                            // contribute both a construction and its folder children; only child
                            // view models that are criteria are kept.
                            foreach (var viewModel in folder.Toy.GetChildToysAndDrillContainers()
                                .Select(t => Facade.ViewModelForToy(t)).OfType<ICriteria>())
                            {
                                ret.Add(viewModel);
                            }
                        }

                        break;
                    }
                }
            }

            return ret;
        }

        /// <inheritdoc />
        protected override async System.Threading.Tasks.Task OnExecute()
        {
            // The menu path always forces the criteria panel open.
            PushToCriteriaPanel(ContextToyViewModels);
        }
        /// <summary>
        /// With forceOpen false and no criteria panel, this returns before any conversion, so
        /// nothing is loaded.
        /// </summary>
        public void PushToCriteriaPanel(IEnumerable<IToyViewModel> candidatesForLoading, bool forceOpen=true)
        {
            if (Facade.CriteriaPanelViewModel == null)
            {
                if (!forceOpen)
                    return;
                Injector.GetInstance<IWorkspaceManager>().OpenPanel(PaneType.CriteriaPanel);
            }

            var candidatesForCriteriaPanel = TransformCandidatesForCriteriaPanel(candidatesForLoading);

            // If the panel view model is still null after OpenPanel, the converted criteria are
            // silently dropped.
            Facade.CriteriaPanelViewModel?.LoadCriteriaItems(candidatesForCriteriaPanel);
        }

        /// <inheritdoc />
        protected override bool OnCanExecute()
        {
            // Runs the full conversion just to test for emptiness.
            return TransformCandidatesForCriteriaPanel(ContextToyViewModels).Any();
        }
        public override string MenuTitle => Strings.Criteria;
        public override string InputGestureText => "Ctrl+K";
        public override int Priority => 20;
    }

    public class PushToPropertiesAndCriteriaPanelUserAction : UserAction
    {
        protected override bool OnCanExecute()
        {
            return ContextToyViewModels.Any();
        }

        protected override async System.Threading.Tasks.Task OnExecute()
        {
            // Repeats the guard so an empty context opens no panel.
            if (!OnCanExecute())
                return;
            var viewModels = ContextToyViewModels;

            if (Facade.PropertyPanelViewModel == null)
            {
                Injector.GetInstance<IWorkspaceManager>().OpenPanel(PaneType.PropertyMap);
            }
            // The property panel receives every context view model unfiltered, before the criteria
            // push runs.
            Facade.PropertyPanelViewModel?.LoadItems(viewModels);

            ((PushToCriteriaPanelUserAction)Facade.UserActions.PushToCriteriaPanelUserAction).PushToCriteriaPanel(viewModels, false);
        }

        public override int Priority => 10;
        public override string MenuTitle => Strings.View_Properties___Criteria;

    }
    public class PushToPropertiesPanelUserAction : SubscribingUserAction, IMenuUserAction
    {
        /// <inheritdoc />
        protected override async System.Threading.Tasks.Task OnExecute()
        {
            if (!OnCanExecute())
                return;

            if (Facade.PropertyPanelViewModel == null)
            {
                Injector.GetInstance<IWorkspaceManager>().OpenPanel(PaneType.PropertyMap);
            }
            // As in the combined action, the null-conditional matters after OpenPanel, because
            // opening the pane may not create the view model synchronously.
            Facade.PropertyPanelViewModel?.LoadItems(ContextToyViewModels);
        }

        public override int Priority => 10;
        public override string MenuTitle => Strings.Properties;
        public override string IconResource => "PushToPropertiesIcon";
        public override string InputGestureText => "Ctrl+P";
        protected override Subscriptions Subscription { get; } = Subscriptions.Selection;

    }
}
