/*
 * Checkable menu action that shows or hides colorbars for the tolerance settings providers of the
 * selected toys. In a drawing window, colorbars are child toys of the drawing. When the action is
 * unchecked, it adds bars for providers that lack one to the first graphical item in edit mode;
 * when it is checked, it deletes those providers' bars. In any other view it toggles visibility on
 * a colorbar overlay through ToggleShowColorbarCommand. IsChecked makes the same view choice and
 * uses the same provider list as OnExecute, so "checked" means every provider already has a
 * visible bar.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Drawings;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Command to show or hide colorbar for providers, if colorbars are not visible show them and vice versa
    /// </summary>
    public class ToggleColorBarUserAction : CheckableUserAction
    {
        public ToggleColorBarUserAction(IFacade facade) : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            var activeView = Injector.GetInstance<IWorkspaceManager>().GetActiveViewWithGraphics();
            switch (activeView)
            {
                case IDrawingWindow iDwTab:
                    // This query is deferred, so it is evaluated again on each use, including once
                    // per provider in the filter below.
                    var currentDrawingColorbars = iDwTab.DrawingToy.GetDirectChildToys()
                        .OfType<DrawingColorBar>();
                    if (!IsChecked)
                    {
                        // The null-tolerant comparison skips null view models and items that are
                        // not in edit mode.
                        var drawingItemWithItems = iDwTab.DrawingToy.GetDirectChildToys()
                            .OfType<DrawingGraphicalBase>()
                            .Select(dcb => (DrawingGraphicalBaseToyViewModel) Facade.WaitForToyToBeWrapped(dcb))
                            .FirstOrDefault(di => di?.InEditMode == true);
                        // When no drawing item is in edit mode, no colorbar is added and no
                        // command runs.
                        if (drawingItemWithItems == null)
                        {
                            return;
                        }

                        // Example: for providers P1 and P2, where a bar already exists for P1, the
                        // command adds a bar only for P2.
                        var settingProvidersWithoutColorbar = SettingProviders.Where(p =>
                            currentDrawingColorbars.All(dcb => dcb.GetItemsToy() != p));
                        var cmd = new AddDrawingColorbarCommand(Facade, settingProvidersWithoutColorbar.ToList(),
                            (DrawingGraphicalBase) drawingItemWithItems.GetToy());
                        await cmd.Run();
                    }
                    else
                    {
                        // Only the holders of bars that belong to the selected providers are
                        // deleted; bars of other providers stay.
                        var colorBarItemsToRemove = currentDrawingColorbars
                            .Where(dcb => SettingProviders.Contains(dcb.GetItemsToy())).Select(dcb => dcb.GetFirstHolderOfMe());
                        var cmd = new DeleteCommand(Facade, colorBarItemsToRemove);
                        await cmd.Run();
                    }

                    break;
                default:
                {
                    // This falls back to the main pane's overlay when there is no active graphics
                    // view or that view has no overlay.
                    var overlay = activeView?.GetColorBarOverlay ??
                                  Facade.MainGraphicsViewModel.GraphicsPaneViewModel.ColorBarOverlay;
                    // Passes true (show) unless every provider is already visible. For example, if
                    // one of two bars is visible, both are shown.
                    var cmd = new ToggleShowColorbarCommand(Facade, SettingProviders,
                        !IsChecked,
                        overlay);
                    await cmd.Run();
                    break;
                }
            }
        }


        /// <summary>
        /// Recomputed on every access. Distinct lets a provider shared by several selected toys
        /// count once, and view models without tolerance settings are skipped.
        /// </summary>
        private List<Toy> SettingProviders =>
            ContextToyViewModels.OfType<IProvideColorizationSettingsViewModel>()
                .Where(tvm => tvm.ToleranceSettingsBindable != null)
                .Select(tvm => tvm.ToleranceSettingsBindable.SettingsProvider.GetToy()).Distinct().ToList();

        public override string MenuTitle => Strings.ShowColorbar;

        public override bool IsChecked
        {
            get
            {
                var activeView = Injector.GetInstance<IWorkspaceManager>().GetActiveViewWithGraphics();
                if (activeView is IDrawingWindow drawingWindow)
                {
                    // With no providers, All returns true, so the action appears checked.
                    return SettingProviders.All(sp =>
                        drawingWindow.DrawingToy.GetDirectChildToys().OfType<DrawingColorBar>().Any(
                            dcb => dcb.GetItemsToy() == sp));
                }
                else
                {
                    var overlay = activeView?.GetColorBarOverlay ??
                                  Facade.MainGraphicsViewModel.GraphicsPaneViewModel.ColorBarOverlay;
                    return SettingProviders.All(sp => overlay.IsColorbarVisible(sp));
                }
            }
        }

        public override int Priority { get; } = 600;
    }
}
