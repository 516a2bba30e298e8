/*
 * Turns one picked item into the item the caller really wants. GetOptionsForSelection fills a
 * list, passed by ref, with candidate view models related to the pick: its construction and that
 * construction's nominal, actual and computed nominal, its point group, or its cloud bundle and
 * clouds. Which of these it adds depends on the behavior flags, and every candidate must pass the
 * caller's predicate. Private helpers edit that shared list in place, either adding alternatives
 * or swapping the pick for its container. Resolve and BoilMultiSelection drive it for one or many
 * picks, and Solve shows a context menu when more than one option is left.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using IContextMenuService = UI.Interfaces.UI.IContextMenuService;
using GARSALIA.Core;


namespace UI.BusinessLogic.Facade
{
    public class AmbiguityResolver : GarsaliaLightVmBase
    {
        /// <summary>
        /// Returns the only option directly, or null when there are none. Otherwise Solve decides,
        /// and it can still return null if no menu item is chosen.
        /// </summary>
        public static async Task<IToyViewModel> Resolve(IToyViewModel selectedToyVm, SelectionSource selectionSource, AmbiguityResolutionBehavior ambiguityResolutionBehaviors, Predicate<IToyViewModel> isSelectable)
        {
            var toyVmOptions = new List<IToyViewModel>();
            // The list is passed by ref because GetOptionsForSelection replaces it at the end with
            // a deduplicated, reordered copy.
            GetOptionsForSelection(selectedToyVm, ref toyVmOptions, selectionSource, ambiguityResolutionBehaviors, isSelectable);

            if (toyVmOptions.Count == 1)
                return toyVmOptions[0];
            if (toyVmOptions.Count == 0)
                return null;

            return await Solve(toyVmOptions);
        }

        public static void GetOptionsForSelection(IToyViewModel selectedToyVm, ref List<IToyViewModel> toyVmOptions, SelectionSource selectionSource, AmbiguityResolutionBehavior ambiguityResolutionBehaviors, Predicate<IToyViewModel> isSelectable)
        {
            // The pick is an option only if the predicate accepts it. With None, the early return
            // below also skips the dedup and reorder step.
            if (isSelectable(selectedToyVm))
                toyVmOptions.Add(selectedToyVm);

            if (ambiguityResolutionBehaviors == AmbiguityResolutionBehavior.None)
                return;

            // Each of the construction, point group and cloud bundle groups is applied at most
            // once. Within a group, an Assume flag takes precedence over the Provide flags when
            // both are set.
            if (ambiguityResolutionBehaviors.HasFlag(AmbiguityResolutionBehavior.AssumeConstructions))
                AssumeConstruction(selectedToyVm, selectionSource, ref toyVmOptions, isSelectable);
            else if (ambiguityResolutionBehaviors.HasFlag(AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions))
                ProvideConstructionAndOutputs(selectedToyVm, selectionSource, ref toyVmOptions, isSelectable);
            else if (ambiguityResolutionBehaviors.HasFlag(AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions))
                ProvideConstructionOutputsOnly(selectedToyVm, selectionSource, ref toyVmOptions, isSelectable);

            if (ambiguityResolutionBehaviors.HasFlag(AmbiguityResolutionBehavior.AssumePointGroup))
                AssumePointGroup(selectedToyVm, ref toyVmOptions, isSelectable);
            else if (ambiguityResolutionBehaviors.HasFlag(AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions))
                ProvidePointGroupAndPoints(selectedToyVm, ref toyVmOptions, selectionSource, isSelectable);

            if (ambiguityResolutionBehaviors.HasFlag(AmbiguityResolutionBehavior.AssumeCloudBundle))
                AssumeCloudBundle(selectedToyVm, ref toyVmOptions, isSelectable);
            else if (ambiguityResolutionBehaviors.HasFlag(AmbiguityResolutionBehavior.ProvideCloudBundleAndCloudToysAsOptions))
                ProvideCloudBundleAndCloudToysAsOptions(selectedToyVm, ref toyVmOptions, selectionSource, isSelectable);

            // Expansions can add the same view model twice, so Distinct removes the repeats.
            // OrderBy on a bool puts constructions first because false sorts before true, and the
            // stable sort keeps the rest in insertion order: [nominal, C, actual] becomes [C,
            // nominal, actual].
            toyVmOptions = toyVmOptions.Distinct().OrderBy(tvm => !(tvm.GetToy() is Construction)).ToList();
        }

        #region Object Navigation Helpers

        /// <summary>
        /// True when the candidate, or a counterpart of it, is already selected. A construction's
        /// counterparts are its parts, a bundle's are its reduced cloud and scan passes, a cloud's
        /// is its bundle, a group's are its points and a point's is its group. Any other candidate
        /// must be a MetrologyBuildingToy, or the final cast throws.
        /// </summary>
        public static bool IsCounterpartOrCandidateAlreadyInList(List<Toy> existingSelection, Toy candidate)
        {
            if (existingSelection.Contains(candidate))
                return true;
            // check Construction
            if (candidate is Construction candidateSurfaceToy)
            {
                PhysicalToy nominal = candidateSurfaceToy.GetNominal();
                MetrologyBuildingToy actual = candidateSurfaceToy.GetActual();
                PhysicalToy computedNominal = candidateSurfaceToy.GetComputedNominal();
                if (existingSelection.Contains(nominal) || existingSelection.Contains(actual) || existingSelection.Contains(computedNominal))
                    return true;
                return false;
            }

            // check CloudBundle
            if (candidate is CloudBundle candidateBundle)
            {
                List<CloudToy> candidateClouds = candidateBundle.GetRawScanPasses(true);
                var candidateVrc = candidateBundle.GetVoxelReducedCloud();
                if (candidateVrc != null && existingSelection.Contains(candidateVrc))
                    return true;
                if (candidateClouds.Any(existingSelection.Contains))
                    return true;
                return false;
            }

            // check CloudToy
            if (candidate is CloudToy candidateCloudToy)
            {
                CloudBundle candidateCloudBundleToy = candidateCloudToy.GetCloudBundleThatContainsMe();
                if (candidateCloudBundleToy != null && existingSelection.Contains(candidateCloudBundleToy))
                    return true;
                return false;
            }

            // check PointGroup
            if (candidate is PointGroupToy candidatePointGroupToy)
            {
                var children = candidatePointGroupToy.GetSpecificChildToysAndDrillContainers<PointToy>();
                if (children.Any(existingSelection.Contains))
                    return true;
                return false;
            }

            // check Point
            if (candidate is PointToy candidatePointToy)
            {
                PointGroupToy pg = candidatePointToy.GetPointGroup();
                if (pg != null && existingSelection.Contains(pg))
                    return true;
                return false;
            }

            // We might also need to check for construction children of Construction bundles eg cyl on an hc-bundle, thus ensuring we dont add both
            Construction construction = ((MetrologyBuildingToy)candidate).GetConstructionForWhichIAmTheNominalOrActual();
            if (construction != null && existingSelection.Contains(construction))
                return true;
            return false;
        }

        public static bool IsCounterpartOrCandidateAlreadyInBuckets(IEnumerable<Toy> buckets, Toy candidate)
        {
            List<Toy> list = buckets.ToList();
            // A null bucket counts as a match. Otherwise the candidate is compared against the
            // children of all buckets, not against the buckets themselves.
            if (list.Any(b => b == null))
                return true;
            return IsCounterpartOrCandidateAlreadyInList(list.SelectMany(bucks => bucks.GetChildToysAndDrillContainers()).ToList(), candidate);
        }

        /// <summary>
        /// Every pick expands into the same accumulating list. Each call re-sorts the whole list,
        /// so constructions from earlier picks also move to the front. The final Distinct covers
        /// the None case, where no deduplication happened.
        /// </summary>
        public static List<IToyViewModel> BoilMultiSelection(List<IToyViewModel> selectedToyViewModels, SelectionSource selectionSource, AmbiguityResolutionBehavior ambiguityResolutionBehaviors, Predicate<IToyViewModel> isSelectable)
        {
            var possibilities = new List<IToyViewModel>();
            foreach (var selectedToyViewModel in selectedToyViewModels)
            {
                GetOptionsForSelection(selectedToyViewModel, ref possibilities, selectionSource, ambiguityResolutionBehaviors, isSelectable);
            }
            return possibilities.Distinct().ToList();
        }

        #endregion

        public static async Task<IToyViewModel> Solve(IEnumerable<IToyViewModel> toyVmOptions)
        {
            #region UNIT TESTS

            // Under unit tests the first option is returned without showing any UI.
            if (Globals.InUnitTest)
                return toyVmOptions.FirstOrDefault();

            #endregion

            IToyViewModel solvedToyVm = null;
            IContextMenuService service = Injector.GetInstance<IContextMenuService>();
            service.AltProof = true;
            service.CaptureMouse = true;
            var toyViewModels = toyVmOptions.ToList();
            foreach (var toyVm in toyViewModels)
            {
                // Each menu item is labelled with the toy's name. Its action captures that item's
                // view model, so choosing it sets solvedToyVm.
                await service.AddMenuItems(
                    (toyVm.GetToy().Name, () => solvedToyVm = toyVm));
            }

            // With a single menu item the menu is not shown and the first option is returned.
            if (service.MenuItemsCount == 1)
            {
                solvedToyVm = toyViewModels.First();
                return solvedToyVm;
            }

            // Key-up events from the menu are republished through the event aggregator. After Show
            // completes, solvedToyVm holds whatever item was chosen, or null.
            await service.Show(k => IoC.GetInstance<Prism.Events.IEventAggregator>().GetEvent<PreviewKeyUp>().Publish(k));

            return solvedToyVm;
        }

        /// <summary>
        /// Yields the selected toy first, followed by its counterparts with nulls left out.
        /// Anything that is neither a construction nor a cloud must be a MetrologyBuildingToy for
        /// the cast to succeed. The Where is deferred, so filtering happens when the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<Toy> PreSelectionTransformer(Toy selectedToy, IFacade facade)
        {
            var options = new List<Toy> { selectedToy };
            if (selectedToy is Construction construction)
            {
                options.Add(construction.GetNominal());
                options.Add(construction.GetActual());
                options.Add(construction.GetComputedNominal());
            }
            else if (selectedToy is CloudToy cloud)
            {
                options.Add(cloud.GetCloudBundleThatContainsMe());
            }
            else
                options.Add(((MetrologyBuildingToy)selectedToy).GetConstructionForWhichIAmTheNominalOrActual());

            return options.Where(op => op != null);
        }

        #region bindings

        private static void AssumeCloudBundle(IToyViewModel selectedToyVm, ref List<IToyViewModel> toyVmOptions, Predicate<IToyViewModel> isSelectable)
        {
            // The cloud is swapped for its bundle only when the bundle has a selectable view
            // model. Otherwise the list stays as it was.
            if (!(selectedToyVm.GetToy() is CloudToy cldToy))
                return;

            IToyViewModel cbVM = selectedToyVm.Facade.ViewModelForToy(cldToy.GetCloudBundleThatContainsMe());
            if (cbVM != null && isSelectable(cbVM))
            {
                toyVmOptions.Remove(selectedToyVm);
                toyVmOptions.Add(cbVM);
            }
        }

        private static void ProvideCloudBundleAndCloudToysAsOptions(IToyViewModel selectedToyVm,
            ref List<IToyViewModel> toyVmOptions, SelectionSource selectionSource, Predicate<IToyViewModel> isSelectable)
        {
            Toy selectedToy = selectedToyVm.GetToy();
            if (selectedToy is CloudToy cldToy)
            {
                // A manually picked cloud stays on its own. A picked bundle offers its clouds
                // whatever the selection source.
                if (selectionSource == SelectionSource.Manual)
                    return;

                IToyViewModel cbVM = selectedToyVm.Facade.ViewModelForToy(cldToy.GetCloudBundleThatContainsMe());
                if (cbVM != null && isSelectable(cbVM))
                    toyVmOptions.Add(cbVM);
            }
            else if (selectedToy is CloudBundle cloudBundle)
            {
                List<CloudToy> cldToys = cloudBundle.GetAllClouds();
                IFacade facade = selectedToyVm.Facade;
                toyVmOptions.AddRange(
                    cldToys.Select(cldToy => facade.ViewModelForToy(cldToy))
                    .Where(vm => vm != null && isSelectable(vm))
                );
            }
        }

        /// <summary>
        /// Adds the point's group next to the point, unless the point was picked manually.
        /// </summary>
        private static void ProvidePointGroupAndPoints(IToyViewModel selectedToyVm, ref List<IToyViewModel> toyVmOptions, SelectionSource selectionSource, Predicate<IToyViewModel> isSelectable)
        {
            if (!(selectedToyVm.GetToy() is PointToy pt))
                return;

            PointGroupToy pg = pt.GetPointGroup();

            if (pg == null)
                return;

            if (selectionSource == SelectionSource.Manual)
                return;

            IToyViewModel pgVM = selectedToyVm.Facade.ViewModelForToy(pg);
            if (pgVM != null && isSelectable(pgVM))
                toyVmOptions.Add(pgVM);
        }

        /// <summary>
        /// Unlike ProvidePointGroupAndPoints, this swaps the point for its group whatever the
        /// selection source.
        /// </summary>
        private static void AssumePointGroup(IToyViewModel selectedToyVm, ref List<IToyViewModel> toyVmOptions, Predicate<IToyViewModel> isSelectable)
        {
            if (!(selectedToyVm.GetToy() is PointToy pt))
                return;

            PointGroupToy pg = pt.GetPointGroup();

            if (pg == null)
                return;

            IToyViewModel pgVM = selectedToyVm.Facade.ViewModelForToy(pg);
            if (pgVM != null && isSelectable(pgVM))
            {
                toyVmOptions.Remove(selectedToyVm);
                toyVmOptions.Add(pgVM);
            }
        }

        private static void ProvideConstructionOutputsOnly(IToyViewModel selectedToyVm, SelectionSource selectionSource,
            ref List<IToyViewModel> toyVmOptions, Predicate<IToyViewModel> isSelectable)
        {
            ProvideConstructionAndOutputs(selectedToyVm, selectionSource, ref toyVmOptions, isSelectable);
            // This drops every construction from the whole list, including a picked construction
            // and any constructions already gathered for earlier picks.
            toyVmOptions.RemoveAll(tvm => tvm.GetToy() is Construction);
        }

        /// <summary>
        /// A picked construction keeps its place and gains its parts. A picked part, outside manual
        /// selection, is removed and then re-added among the parts if selectable. For example,
        /// picking actual A of construction C gives [nominal, A, computed nominal, C], which is
        /// later sorted to [C, nominal, A, computed nominal].
        /// </summary>
        private static void ProvideConstructionAndOutputs(IToyViewModel selectedToyVm, SelectionSource selectionSource,
            ref List<IToyViewModel> toyVmOptions, Predicate<IToyViewModel> isSelectable)
        {
            Toy selectedToy = selectedToyVm.GetToy();
            if (selectedToy is Construction construction)
            {
                AddSelectableNominalsActualsAndComputedNominals(selectedToyVm.Facade, construction, ref toyVmOptions, isSelectable);
                return;
            }

            // Non-construction picks must be MetrologyBuildingToy for this cast.
            Construction cstr = ((MetrologyBuildingToy)selectedToy).GetConstructionForWhichIAmTheNominalOrActual();

            if (cstr == null)
                return;

            if (selectionSource == SelectionSource.Manual)
                return;

            IFacade facade = selectedToyVm.Facade;
            toyVmOptions.Remove(selectedToyVm);

            AddSelectableNominalsActualsAndComputedNominals(facade, cstr, ref toyVmOptions, isSelectable);

            IToyViewModel surfVm = facade.ViewModelForToy(cstr);
            if (surfVm != null && isSelectable(surfVm))
            {
                toyVmOptions.Add(surfVm);
            }
        }

        /// <summary>
        /// A picked construction already in the list is kept as it is. One that failed the
        /// predicate is replaced by its selectable parts. A picked part is swapped for its
        /// construction, or for the construction's selectable parts when the construction has no
        /// selectable view model.
        /// </summary>
        private static void AssumeConstruction(IToyViewModel selectedToyVm, SelectionSource selectionSource, ref List<IToyViewModel> toyVmOptions, Predicate<IToyViewModel> isSelectable)
        {
            Toy selectedToy = selectedToyVm.GetToy();
            if (selectedToy is Construction construction)
            {
                if (toyVmOptions.Contains(selectedToyVm)) //SelectionMode is Force, dont need to expand from there.
                    return;

                AddSelectableNominalsActualsAndComputedNominals(selectedToyVm.Facade, construction, ref toyVmOptions, isSelectable);
                return;
            }

            Construction cstr = ((MetrologyBuildingToy)selectedToy).GetConstructionForWhichIAmTheNominalOrActual();

            if (cstr == null)
                return;

            // A manual pick of a selectable part stays as it is. A non-selectable part is still
            // resolved upward, even when picked manually.
            if (selectionSource == SelectionSource.Manual && isSelectable(selectedToyVm))
                return;

            IToyViewModel surfVm = selectedToyVm.Facade.ViewModelForToy(cstr);
            if (surfVm != null && isSelectable(surfVm))
            {
                toyVmOptions.Remove(selectedToyVm);
                toyVmOptions.Add(surfVm);
            }
            else
            {
                //ok, what if the construction isnt in the library? then we'll grab the candidate parts.
                toyVmOptions.Remove(selectedToyVm);
                AddSelectableNominalsActualsAndComputedNominals(selectedToyVm.Facade, cstr, ref toyVmOptions, isSelectable);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Adds nominal, actual and computed nominal in that order, each only when it has a view
        /// model that passes the predicate. Duplicates are left for the caller's Distinct.
        /// </summary>
        private static void AddSelectableNominalsActualsAndComputedNominals(IFacade facade, Construction construction,
           ref List<IToyViewModel> toyVmOptions, Predicate<IToyViewModel> isSelectable)
        {
            IToyViewModel nomVm = facade.ViewModelForToy(construction.GetNominal());
            if (nomVm != null && isSelectable(nomVm))
                toyVmOptions.Add(nomVm);
            IToyViewModel actVm = facade.ViewModelForToy(construction.GetActual());
            if (actVm != null && isSelectable(actVm))
                toyVmOptions.Add(actVm);
            IToyViewModel cnomVm = facade.ViewModelForToy(construction.GetComputedNominal());
            if (cnomVm != null && isSelectable(cnomVm))
                toyVmOptions.Add(cnomVm);
        }

        #endregion
    }
}
