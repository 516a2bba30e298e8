/*
 * Draws a point toy as a marker plus an optional name label, kept as two entities under fixed IDs
 * in the entity set. Target toys get a cross-and-circle marker; other points get a plain point.
 * The label exists only while the pane's DrawPointLabels setting is on. Its text style is applied
 * once when it is created, while its size, position, text, colour, visibility and selection state
 * are refreshed on every update. Switching the setting off removes the label and clears its slot,
 * and the colour override prefers the owning point group's colour.
 */
using System;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection.Base;
using UI.Interfaces;
using UI.Settings.Base;
using UI.Settings;
using UI.Interfaces.Data;
using System.Drawing;
using GARSALIA.Core;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class PointToyViewModelTranslator : PhysicalToyViewModelTranslator {
        /// <summary>
        /// Fixed keys into the entity set, so the marker and the label can be looked up
        /// independently across updates.
        /// </summary>
        private enum EntityID { Point = 0, Label = 1, }

        public override Type GetSupportedType() {
            return typeof(PointToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            PointToyViewModel vm = (PointToyViewModel)obj;
            PointToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsPoint point_gfx = (IGraphicsPoint)gfxSet.GetOrCreateEntity((int)EntityID.Point, gPro.AddPoint);
            point_gfx.Frame = new NTransform(toy.Point);
            point_gfx.PointMarkerType = toy is TargetToy ? PointMarkerType.SolidCrossAndCircle : PointMarkerType.Point;

            GiveEntityNormalPhysicalToySettings(toy, vm, point_gfx);
            GiveEntityNormalToySettings(toy, vm, point_gfx);
            point_gfx.Update();

            // depending on whether or not it should be shown, the 'point label' is added or
            //  removed from the graphics representation
            var pointLabel_gfx = (IGraphicsText)gfxSet.GetEntity((int)EntityID.Label);
            if (PaneVm.GraphicSettings.DrawPointLabels) {
                if (pointLabel_gfx == null) {
                    // The style settings below run only when the label is created, so they are
                    // applied again after a removal has cleared the slot.
                    pointLabel_gfx = (IGraphicsText)gfxSet.GetOrCreateEntity((int)EntityID.Label, gPro.AddText);

                    // one-time application of settings
                    // in particular, the alignment of the text to avoid overlap
                    pointLabel_gfx.Font = @"Y14.5M-2009";
                    pointLabel_gfx.SizeUnits = TextSizeUnits.Pixels;
                    pointLabel_gfx.Alignment = TextAlignmentType.BottomLeft;
                    pointLabel_gfx.Overlay = true;
                    pointLabel_gfx.ZDisplacement = -1;
                    pointLabel_gfx.HitTestable = false;
                }

                pointLabel_gfx.Size = OverwriteSettingsProfile<ApplicationSettings>.Instance.PointLabelTextSize; // apply settings regularly, because they may change at runtime
                pointLabel_gfx.Frame = new NTransform(toy.Point);
                pointLabel_gfx.Text = " " + toy.Name;
                // Colour and visibility are copied from the marker after its own settings have
                // been applied above, so the label follows the marker.
                pointLabel_gfx.DisplayColor = point_gfx.DisplayColor;
                pointLabel_gfx.Visible = point_gfx.Visible;
                // A non-null override on the translator set takes precedence over the view model's
                // own selection and highlight state.
                pointLabel_gfx.Selected = TranslatorSet.SelectedOverride ?? vm.IsGraphicallySelected;
                pointLabel_gfx.Highlighted = TranslatorSet.HighlightedOverride ?? (vm.IsGraphicallyHighlighted || vm.IsGraphicalContext);
                pointLabel_gfx.Update();
            }
            else if (pointLabel_gfx != null) {
                pointLabel_gfx.Remove();
                // Clearing the slot lets the next update with labels enabled recreate the label
                // and reapply its one-time style.
                gfxSet.SetEntity((int)EntityID.Label, null);
            }

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);
        }

        /// <summary>
        /// A point in a group takes the group's colour, and any other point takes its own. When the
        /// relevant view model uses its special colour, the default colour from application
        /// settings replaces the RGB while the alpha of the first colour is kept.
        /// </summary>
        protected override void SetColorOnToy(Toy toy, IGraphicsEntity gfx, IToyViewModel vm) {
            PointGroupToy parent = ((PointToy)toy).GetPointGroup();
            if (parent != null) {
                gfx.DisplayColor = parent.ObjectColor;
                if (((PointGroupToyViewModel)vm.Facade.ViewModelForToy(parent)).UsingSpecialColor) {
                    // Color.FromArgb keeps only the given alpha, so a group colour with alpha 128
                    // shows the default point-group colour at alpha 128.
                    gfx.DisplayColor = Color.FromArgb(gfx.DisplayColor.A, OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PointGroupToyColor);
                }
            }
            else {
                gfx.DisplayColor = ((IObjectColor)toy).ObjectColor;
                if (((PointToyViewModel)vm).UsingSpecialColor) {
                    gfx.DisplayColor = Color.FromArgb(gfx.DisplayColor.A, OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.PointToyColor);
                }
            }
        }
    }
}
