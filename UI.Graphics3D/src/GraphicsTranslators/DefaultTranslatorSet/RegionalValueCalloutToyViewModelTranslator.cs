/*
 * Draws a regional value callout as a leader line from its anchor point to the callout's window
 * position. When the region is shown, it also draws a translucent sphere at the anchor, sized by
 * the region radius. Both entities are kept in the entity set under fixed IDs. They are taken off
 * the display whenever the anchor is missing, the callout is not in its initial overlay position,
 * the callout or its regional values are hidden, or the pane hides callouts. Cross-section
 * callouts are skipped entirely outside cross-section views.
 */
namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    using System;
    using System.Drawing;
    using System.Linq;
    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Graphics;
    using GARSALIA.GraphicsPanes;
    using UI.BusinessLogic;
    using UI.BusinessLogic.ViewModels.Toys;
    using UI.Injection;
    using UI.Interfaces.UI;

    [DefaultTranslator]
    internal class RegionalValueCalloutToyViewModelTranslator : CalloutToyViewModelBaseTranslator
    {
        private enum EntityID
        {
            LeaderLine = 300,

            AnchorSphere = 301
        }

        public override System.Type GetSupportedType()
        {
            return typeof(CalloutRegionalValueToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            // An object of another type, or a callout without a regional toy, draws nothing.
            var vm = obj as CalloutRegionalValueToyViewModel;
            var regionalCallout = vm?.RegionalToy;
            if (regionalCallout == null)
            {
                return;
            }

            // Both the cross-section and report cross-section roles count as cross-section views.
            bool inCrossSectionView = PaneVm.GraphicViewRole == GraphicViewRole.CrossSection || PaneVm.GraphicViewRole == GraphicViewRole.ReportCrossSection;
            if (vm is CrossSectionRegionalCalloutToyViewModel && !inCrossSectionView)
            {
                // don't display ghost callouts in non-cross-section views
                return;
            }

            var gLeaderLine = (IGraphicsCalloutLeaderLine)gfxSet.GetEntity((int)EntityID.LeaderLine);
            var gAnchorSphere = (IGraphicsSphere)gfxSet.GetEntity((int)EntityID.AnchorSphere);
            NVector anchor = vm.DataVM?.CalloutInfo?.GetAnchor();
            // The pane's show-callouts setting is handed to the view model on every update that
            // gets this far, before the leader checks below.
            vm.GraphicsVisibilityOverride = this.PaneVm.GraphicSettings.ShowCallouts;
            // The leader needs both the callout and its regional values view model to be visible.
            var showLeader = vm.VisibilityState == Interfaces.Data.VisibilityState.Visible && vm.RegionalValuesVm?.VisibilityState == Interfaces.Data.VisibilityState.Visible;
            if (anchor == null || !vm.InitialOverlayPosition || !showLeader || !this.PaneVm.GraphicSettings.ShowCallouts)
            {
                if (gLeaderLine != null)
                {
                    gLeaderLine.Remove();
                }

                if (gAnchorSphere != null)
                {
                    gAnchorSphere.Remove();
                }

                return;
            }

            if (gLeaderLine == null)
            {
                // Created on first use, excluded from hit testing and tagged with the view model.
                gLeaderLine = (IGraphicsCalloutLeaderLine)gfxSet.GetOrCreateEntity((int)EntityID.LeaderLine, gPro.AddCalloutLeaderLine);
                gLeaderLine.HitTestable = false;
                gLeaderLine.UserData = vm;
            }

            // Report views use the reporting colour and skip selection and highlight state.
            if (this.PaneVm.GraphicViewRole == GraphicViewRole.Report)
            {
                gLeaderLine.DisplayColor = GraphicsTranslatorSetBase.ReportingForegroundColor;
            }
            else
            {
                gLeaderLine.DisplayColor = GraphicsTranslatorSetBase.PrimaryForegroundColor;
                gLeaderLine.Selected = vm.IsGraphicallySelected;
                gLeaderLine.Highlighted = vm.IsGraphicallyHighlighted;
            }

            var xform = new NTransform(anchor);
            gLeaderLine.Frame = xform;
            // The canvas size comes from the pane's attach point. NaN or infinite sides become 0
            // before the anchor is projected.
            var canvasSize = IoC.GetInstance<IBorderHelper>().GetActualSize(this.TranslatorSet.Pane.AttachPoint);
            double canvasWidth = canvasSize.Width.IsNaNOrInfinity() ? 0.0 : canvasSize.Width;
            double canvasHeigth = canvasSize.Height.IsNaNOrInfinity() ? 0.0 : canvasSize.Height;
            // The single anchor point is projected to UI layout coordinates, and the leader's
            // window attach point is derived from that projected point.
            NPoint anchorPoint = gPro.ConvertWorldToUILayout(anchor.Yield(), canvasWidth, canvasHeigth).FirstOrDefault();
            gLeaderLine.WindowAttachPoint = GetAttachPointInWindowCoords(new NVector2D(anchorPoint.x, anchorPoint.y), vm, canvasWidth, canvasHeigth);
            gLeaderLine.Update();
            gPro.DoCalloutLeaderLineVisibilityCheck(gLeaderLine, true);
            if (vm.ShowRegion)
            {
                // add more ents
                if (gAnchorSphere == null)
                {
                    gAnchorSphere = (IGraphicsSphere)gfxSet.GetOrCreateEntity((int)EntityID.AnchorSphere, gPro.AddSphere);
                    gAnchorSphere.HitTestable = false;
                }

                // An alpha of 50 out of 255 makes the sphere translucent in the error colour.
                gAnchorSphere.DisplayColor = System.Drawing.Color.FromArgb(50, vm.ErrorColor.BuildingValue);
                gAnchorSphere.Frame = xform;
                gAnchorSphere.Radius = regionalCallout.RegionRadius;
                // Copies the leader line's visibility as it stands after the check above, so the
                // sphere shows and hides together with the leader.
                gAnchorSphere.Visible = gLeaderLine.Visible;
                gAnchorSphere.Update();
            }
            else
            {
                if (gAnchorSphere != null)
                {
                    gAnchorSphere.Remove();
                }
            }
        }
    }
}
