/*
 * Keeps a process-wide registry of cross-section view models and keeps them in step with their cut
 * toys. Adding a cut toy creates a view model from the IoC container, binds it to the toy and
 * opens it as a CrossSection pane. Updating or removing a toy finds the views bound to that exact
 * toy instance. Removal closes those panes and then refreshes every remaining view.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.PopupViews;
using UI.Injection;

namespace UI.BusinessLogic.Managers
{
    public static class CrossSectionCutViewsManager
    {
        /// <summary>
        /// Static and shared by all callers; every method here reads or changes this one set.
        /// </summary>
        private static readonly GarsaliaThreadSafeHashSet<ICrossSectionViewModel> _cutViews = new GarsaliaThreadSafeHashSet<ICrossSectionViewModel>();

        public static void AddNewCutView(CrossSectionCutToy cutToy)
        {
            var instance = IoC.Current.Container.GetInstance<ICrossSectionViewModel>();
            instance.SetToy(cutToy);
            _cutViews.Add(instance);

            // The view is tracked before its pane is opened.
            IoC.Current.Container.GetInstance<IWorkspaceManager>().AddPane(PaneType.CrossSection, instance, null);
        }

        public static void UpdateViewsMatchingCutToy(CrossSectionCutToy cutToy)
        {
            // Matches by reference, so an equal but different toy instance does not update a view.
            _cutViews.Where(v => ReferenceEquals(v.CrossSectionCutToy, cutToy)).ForEach(matchingCutView =>
            {
                matchingCutView.UpdateCamera();
            });
        }

        /// <summary>
        /// Matching views are dropped from tracking and their transient panes are closed first;
        /// only the views that remain then get ProcessorRefresh.
        /// </summary>
        public static void RemovingCutToy(CrossSectionCutToy toy)
        {
            _cutViews.Where(v => ReferenceEquals(v.CrossSectionCutToy, toy)).ForEach(v =>
            {
                _cutViews.Remove(v);
                IoC.Current.Container.GetInstance<IWorkspaceManager>().CloseTransientPane(v);
            });

            _cutViews.ForEach(v => v.ProcessorRefresh());
        }


        /// <summary>
        /// Only stops tracking the view; it does not close any pane.
        /// </summary>
        public static void RemovingCutToyView(ICrossSectionViewModel viewVm)
        {
            _cutViews.Remove(viewVm);
        }

        public static void RefreshCutViews()
        {
            foreach (var cutView in _cutViews)
            {
                // Each view asks its own facade for a refresh, passing itself.
                cutView.Facade.RequestRefresh(cutView);
            }
        }
    }
}
