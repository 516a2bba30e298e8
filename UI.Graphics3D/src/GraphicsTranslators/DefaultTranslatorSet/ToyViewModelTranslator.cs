using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using GARSALIA.Core;
using GARSALIA.Data.Geometry;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Models.Metrology;
using UI.BusinessLogic.ViewModels.MCS;
using UI.BusinessLogic.ViewModels.Metrology;
using UI.Data.Data;
using UI.Graphics3D.ViewModels;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Instruments;
using GARSALIA.Data.Metrology.NonNominal;
using GARSALIA.Data.Structure;
using Point = System.Drawing.Point;
using UI.BusinessLogic.ViewModels.Data;
using UI.BusinessLogic.ViewModels.Definition;
using UI.Interfaces.Graphics;
using GARSALIA.Graphics;
using GARSALIA.Graphics.CAD3D;
using UI.BusinessLogic.ViewModels.Toys2;
using UI.Injection;
using UI.Interfaces.UI;
using UI.Settings;
using UI.Settings.Base;
using UI.BusinessLogic.Prompting;
using GARSALIA.UI.Graphics.Utility;
using GARSALIA.Data.Metrology.SingleNominal;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    /// <summary>
    ///  This class contains common translation methods and members.
    /// </summary>
    internal abstract class ToyViewModelTranslator : GraphicsTranslatorBase
    {
        /// <summary>
        /// Gives the specified graphics entity the default ToyVM settings.
        /// </summary>
        protected void GiveEntityNormalToySettings(Toy toy, IToyViewModel vm, IGraphicsEntity gfx)
        {
            // set up user data
            gfx.UserData = vm;

            // visibility
            var show = ShowAsVisible(vm);

            // establish visibility
            gfx.Visible = show;

            // if show, update other values
            if (show)
            {
                // establish color
                SetColorOnToy(toy, gfx, vm);

                // Selection, highlight, hit testing and dimming are only worth applying to an
                // entity that is actually shown, so this runs after the colour has been set.
                UpdateGraphicsOnGivenEntity(toy, vm, gfx);
            }
        }

        /// <summary>
        /// Applies selection, highlight, hit testing and dimming in priority order: an active
        /// selection prompt for this pane, then reference-only panes, then the caller's opt-out,
        /// then the current measurement target. Each branch returns early, so later rules never
        /// undo an earlier one.
        /// </summary>
        protected void UpdateGraphicsOnGivenEntity(Toy toy, IToyViewModel vm, IGraphicsEntity gfx)
        {
            var facade = vm.Facade;

            gfx.Selected = TranslatorSet.SelectedOverride ?? vm.IsGraphicallySelected;
            // The override replaces the whole OR expression, so a non-null HighlightedOverride
            // wins even when the view model is the graphical context.
            gfx.Highlighted = TranslatorSet.HighlightedOverride ?? vm.IsGraphicallyHighlighted || vm.IsGraphicalContext;

            // If the call is for entity exclusion reasons, then it
            // manually takes all responsibility for de-emphasizing.
            if (facade.PromptingManager.ActivePrompt?.CurrentStep is SelectionStep selectionStep)
            {
                // A prompt with no targeted pane applies to every pane; otherwise only the
                // targeted pane takes part in prompt-driven dimming.
                if ((selectionStep.TargetedGraphicsPaneViewModel == null)
                    || (selectionStep.TargetedGraphicsPaneViewModel == PaneVm)) // only selections directed to this pane
                {
                    // Modes above SelectEntities allow selecting through a component's bounding
                    // region, so a toy that is not itself selectable can still be picked.
                    var selectableViaBoundingRegion = selectionStep.AllowedSelectionModes > UI.BusinessLogic.Managers.SelectionManager.SelectionModes.Object
                                    && selectionStep.IsToyValidForComponentSelection(toy);

                    gfx.HitTestable = TranslatorSet.HitTestableOverride ?? vm.IsSelectable || selectableViaBoundingRegion;

                    // Intercept the de-emphasizing of certain Toys, if they are not
                    // the target of the SelectionStep but are made selectable via their
                    // componentization.
                    var deEmphasize = !(vm.IsSelectable || selectableViaBoundingRegion);

                    // So that the auto exclude  system doesn't interfere
                    if (!deEmphasize || selectionStep.ToysToExcludeFromGhosting.Contains(toy))
                    {
                        // Returning here skips the measurement-target dimming below, so the prompt
                        // fully decides how the entity looks.
                        return; // Ignore all other settings
                    }
                    else
                    {
                        // Entities that cannot be picked in this step are dimmed so the selectable
                        // ones stand out.
                        DeemphasizeGraphicsEntity(gfx, isCurrentTargetNomOrActual: false);
                        return;
                    }
                }
            }

            // hit test (so we can tell the user a ToyVM was selected during a prompting session)
            gfx.HitTestable = TranslatorSet.HitTestableOverride ?? vm.IsSelectable;

            // if 3rd view, don't deemphasize stuff -- not meant for focus, just a reference.
            if (PaneVm.GraphicViewRole == GraphicViewRole.Misc || PaneVm.GraphicViewRole == GraphicViewRole.SecondaryImage)
            {
                // These panes are only a reference view, so nothing is dimmed for focus.
                return;
            }

            // If caller wants to show everything no matter what
            if (AvoidDeemphasizingIfNotMeasurementTarget)
            {
                return;
            }

            /*
             * This comparison needs to be done by checking if the Toys are equal,
             * not the ToyVMs. It doesn't work with ToyVMs. Let me explain, ToyVMs
             * are widgets that manifest or represent toys visually-- they are
             * view models for said toys. Some toys have multiple views (and thus, multiple view models).
             * For example a nominal :PointMeasurement is actually 2 PointMeasurements.
             * It's the target P1 and the SetFormationZone (the truePoint). Both of these are 'actual' PointMeasurements
             * of the true point. Graphically, it might appear as though you are selecting just the nominal, but the
             * in actuality it is the TOY (two of them)* that is deemed to be 'currently being selected' for comparison purpose.
             * Therefore the check below must check against the toy and not bother with concepts such as 'nominal' because the nominal is
             * merely a view model representation of the 2 PointMeasurements that represent a single nominal measurement.
             * * FYI, when you select a new nom SetFormationZone in the part program it will generate BOTH PointMeasurements
             * and that's why it's not a singular toy but rather 2 toys. (One as the TargetFeature and one as the SetFormationZone)
             */
            var targetToy = facade.InstManager.PrimaryHudModel?.MeasurementController.MeasurementTarget;

            // Avoid considering ToyVMs that have root nodes that are not MetNoms or Constructions,
            // because these likely refer to stuff like calibration data, or other stuff that is never
            // a candidate for focusing on.
            if (targetToy == null)
            {
                // With no measurement target there is nothing to focus on, so everything keeps its
                // normal look.
                return;
            }

            // if this is a part-level ToyVM, and the hud is showing a nom/actual, do NOT ghost it.
            if (targetToy is Construction c)
            {
                // The target's own actual, nominal or computed nominal is drawn fainter but
                // highlighted and raised, so it stays visible on top of the part.
                if (toy == c.GetActual() || toy == c.GetNominal() || toy == c.GetComputedNominal())
                {
                    DeemphasizeGraphicsEntity(gfx, isCurrentTargetNomOrActual: true);
                    return;
                }
            }

            var pathsToRoot = toy.GetAllPathsToRoot();

            // A toy with no path to a root cannot be related to the target, so it is left
            // undimmed.
            if (!pathsToRoot.Any())
            {
                return;
            }

            // Only the first path to the root is checked; a toy reachable from the target only
            // through another path is still dimmed.
            bool isAssociatedWithTargetMeasurement = pathsToRoot.First().Any(t => t == targetToy || t.GetToy() == targetToy);

            if (isAssociatedWithTargetMeasurement)
            {
                return;
            }

            DeemphasizeGraphicsEntity(gfx, isCurrentTargetNomOrActual: false);
        }

        /// <summary>
        /// Colourable toys take their own object colour, with the RGB optionally replaced by the
        /// type's default colour while keeping the alpha. Other entities are forced fully opaque.
        /// </summary>
        protected virtual void SetColorOnToy(Toy toy, IGraphicsEntity gfx, IToyViewModel vm)
        {
            if (vm is IColorableToyViewModel cvm)
            {
                // This cast throws if a colourable view model's toy does not implement
                // IObjectColor.
                gfx.DisplayColor = ((IObjectColor)toy).ObjectColor;

                if (cvm.UsingSpecialColor)
                {
                    gfx.DisplayColor = Color.FromArgb(gfx.DisplayColor.A,
                                                      OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.GetInitialColorForToyType(toy.GetType()));
                }
            }
            else
            {
                // hardcode to make sure. end user should NOT be able to choose alpha.

                // note: Called EVERY TIME ShowAsVisible is invoked.
                //       This can be called as often as several times per frame.
                //       Pay attention when making changes about what performance ramifications this has.
                var color = gfx.DisplayColor;
                gfx.DisplayColor = Color.FromArgb(255, // hard-coded alpha = 255. Use emphasis to fake "see-through" look
                    color.R,
                    color.G,
                    color.B);
            }
        }

        /// <summary>
        /// Returns true only when the toy is neither selectable through its component, excluded
        /// from ghosting, nor selectable itself.
        /// </summary>
        private static bool DeemphasizeForPrompting(IToyViewModel vm, SelectionStep selectionStep)
        {
            var toy = vm.GetToy();

            // If this vm is directly selectable, dont deemph it
            if (selectionStep.AllowedSelectionModes > UI.BusinessLogic.Managers.SelectionManager.SelectionModes.Object
                && selectionStep.IsToyValidForComponentSelection(toy))
            {
                return false;
            }

            // If this toy was specifically blacklisted, dont deemph it
            if (selectionStep.ToysToExcludeFromGhosting.Contains(toy))
            {
                return false;
            }

            // If this toy was made selectable in the normal logic removeal, don't dimm it
            if (vm.IsSelectable)
            {
                return false;
            }

            return true;
        }

        protected virtual bool AvoidDeemphasizingIfNotMeasurementTarget { get; }

        /// <summary>
        /// Dims an entity to one third of its alpha. The current target keeps its RGB and is
        /// highlighted, while everything else turns grey. For example, alpha 255 becomes 85.
        /// </summary>
        protected virtual void DeemphasizeGraphicsEntity(IGraphicsEntity gfx, bool isCurrentTargetNomOrActual)
        {
            // A null override means dimming is on, and an explicit false turns it off completely.
            var display = TranslatorSet.IsDeemphasizedOverride ?? true;
            if (!display)
            {
                return;
            }

            // allow color changes for CADParts (because if not set, reflections, etc, will change the color).
            var cadModel = gfx as IGraphicsCADModel;
            if (cadModel != null)
            {
                // Without overriding the RGB, CAD shading and reflections would ignore the dimmed
                // colour.
                cadModel.OverrideColorRGB = true;
                cadModel.UseBackFaceColor = false;
            }

            if (isCurrentTargetNomOrActual)
            {
                var color = gfx.DisplayColor;
                gfx.DisplayColor = Color.FromArgb(color.A / 3,
                                                  color.R,
                                                  color.G,
                                                  color.B);

                // highlight target
                gfx.Highlighted = true;

                // move everything above target
                if (!(gfx is IGraphicsPoint))
                {
                    // Negative displacement is shown drawing other items above the target. Points
                    // are left alone.
                    gfx.ZDisplacement = -300; //nominal
                }
            }
            else
            {
                // Alpha uses integer division, so values below 3 become 0 and the entity is
                // effectively invisible.
                gfx.DisplayColor = Color.FromArgb(gfx.DisplayColor.A / 3,
                                                  100,
                                                  100,
                                                  100);
            }
        }

        /// <summary>
        /// Unified executor of TranslatorSet.VisibleOverride
        /// Returns visiblestate of the ToyViewModel if override is null
        /// </summary>
        /// <param name="vm"></param>
        /// <returns></returns>
        protected bool ShowAsVisible(IToyViewModel vm)
        {
            return TranslatorSet.VisibleOverride ?? vm.VisibilityState == VisibilityState.Visible;
        }

        protected ColorizationMode DesiredColorizationMode(IFacade facade, IRegionalValues regionalValueToy, IToyViewModel vm)
        {
            var colorizationMode = PaneVm.GraphicSettings.CurrentColorizationMode(regionalValueToy);

            if (facade.PromptingManager.ActivePrompt?.CurrentStep is SelectionStep selectionStep
                && DeemphasizeForPrompting(vm, selectionStep))
            {
                colorizationMode = ColorizationMode.Subdued;
            }

            return colorizationMode;
        }

        protected IList<Color> AdjustColorSettingsBasedOnColorizationMode(IList<Color> colors, ColorizationMode colorizationMode)
        {
            if (colorizationMode == ColorizationMode.Subdued)
            {
                // Ghosted colours are desaturated by a factor of 0.75 through the colour service.
                return colors.Select(c => IoC.GetInstance<IColorService>().DesaturateColor(c, 0.75)).ToList();
            }

            if (colorizationMode == ColorizationMode.Uncolored)
            {
                // The list length is kept the same, with every entry replaced by gray.
                return colors.Select(c => Color.Gray).ToList();
            }
            return colors;
        }
    }
}
