/*
 * Draws a leader line from a callout's 3D anchor point to the nearest corner of the callout's
 * on-screen view rectangle. OnUpdateObjectRequest decides whether the line should exist, creates
 * it once, and places its frame at the anchor. It then converts the anchor into UI layout
 * coordinates using the pane's measured window size. GetAttachPointInWindowCoords picks the
 * rectangle corner closest to that point and maps it into the -1..1 viewport space that the line's
 * window end uses.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using Size = UI.Interfaces.UI.Size;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    class CalloutToyViewModelBaseTranslator : ToyViewModelTranslator
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CalloutToyViewModelBaseTranslator");
        public override Type GetSupportedType()
        {
            return typeof(CalloutToyViewModelBase);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            CalloutToyViewModelBase vm = obj as CalloutToyViewModelBase;
            if (vm?.Toy == null)
                return;


            NVector anchorPt = vm.DataVM?.CalloutInfo?.GetAnchor();
            // The override follows the pane's ShowCallouts setting, but is forced to false below
            // when there is no anchor.
            vm.GraphicsVisibilityOverride = PaneVm.GraphicSettings.ShowCallouts;

            if (anchorPt == null)
            {
                vm.GraphicsVisibilityOverride = false;
            }

            // Both the callout view model and its data view model must be Visible; a null DataVM
            // makes this false.
            bool showAsVisible = vm.VisibilityState == VisibilityState.Visible && vm.DataVM?.VisibilityState == VisibilityState.Visible;
            IGraphicsCalloutLeaderLine line = (IGraphicsCalloutLeaderLine)gfxSet.GetEntity();

            // If any condition fails, an existing line is removed and nothing is drawn, so a
            // callout without an anchor, without an initial overlay position, hidden, or switched
            // off leaves no stale line.
            if (anchorPt == null || !vm.InitialOverlayPosition || !showAsVisible || !PaneVm.GraphicSettings.ShowCallouts)
            {
                if (line != null)
                {
                    line.Remove();
                }
                return;
            }


            if (line == null)
            {
                // This runs only on first creation; the line is not hit-testable and carries the
                // view model back as UserData.
                line = (IGraphicsCalloutLeaderLine)gfxSet.GetOrCreateEntity(gPro.AddCalloutLeaderLine);

                line.HitTestable = false;
                line.UserData = vm;
            }

            line.DisplayColor = GraphicsTranslatorSetBase.PrimaryForegroundColor;

            line.Selected = vm.IsGraphicallySelected;
            line.Highlighted = vm.IsGraphicallyHighlighted;
            line.Frame = new NTransform(anchorPt);

            // using the same code as tooltip viewmodel.
            IBorderHelper borderHelper = IoC.GetInstance<IBorderHelper>();
            // NaN or infinite sizes become 0, which makes GetAttachPointInWindowCoords return a
            // default WindowPos instead of dividing by an invalid size.
            Size windowSize = borderHelper.GetActualSize(TranslatorSet.Pane.AttachPoint);
            double windowWidth = windowSize.Width.IsNaNOrInfinity() ? 0 : windowSize.Width;
            double windowHeight = windowSize.Height.IsNaNOrInfinity() ? 0 : windowSize.Height;
            var anchorPtUIL = gPro.ConvertWorldToUILayout(anchorPt.Yield(), windowWidth, windowHeight).FirstOrDefault();
            line.WindowAttachPoint = GetAttachPointInWindowCoords(new NVector2D(anchorPtUIL.x, anchorPtUIL.y), vm, windowWidth, windowHeight);


            line.Update();

            // The visibility check runs after Update so it sees the line's new frame and attach
            // point.
            gPro.DoCalloutLeaderLineVisibilityCheck(line, true);
        }

        public static WindowPos GetAttachPointInWindowCoords(NVector2D anchorPtUIL, CalloutToyViewModelBase cvm, double overlayWidth, double overlayHeight)
        {
            // A zero view or overlay dimension yields a default-constructed WindowPos, which also
            // guards the divisions below.
            if (cvm.ViewWidth == 0 || cvm.ViewHeight == 0 || overlayWidth == 0 || overlayHeight == 0)
                return new WindowPos();
            double viewWidth = cvm.ViewWidth;
            double viewHeight = cvm.ViewHeight;
            // The view's relative position is scaled by the overlay size; for example, 0.5 on an
            // 800-wide overlay gives left = 400.
            double left = cvm.ViewRelativeLeft * overlayWidth;
            double top = cvm.ViewRelativeTop * overlayHeight;

            NRectangle viewRect = new NRectangle(new NVector2D(left, top), new NFreeVector2D(viewWidth, viewHeight));

            NVector2D closestPoint = viewRect.FindClosestVertex(anchorPtUIL);

            if (closestPoint == null)
            {
                logger.Error("FindClosesVertex returned null for callout anchor!!!");
                return new WindowPos();
            }

            // normalize to viewport space
            var xPos = -1 + (closestPoint.x / overlayWidth) * 2;
            // Y is flipped because layout y grows downward: on an 800x600 overlay, closest point
            // (200,150) gives x = -1 + 0.25*2 = -0.5 and y = 1 - 0.25*2 = 0.5.
            var yPos = 1 - (closestPoint.y / overlayHeight) * 2;

            return new WindowPos { x = (float)xPos, y = (float)yPos };
        }
    }
}
