/*
 * Numbers the guide points picked for a cloud-to-CAD alignment with text labels "1", "2" and so
 * on. Every update removes all labels drawn before, then rebuilds them. When the CAD toy's view
 * model passes the pane filter, labels go on the selected CAD markers. Otherwise they go on the
 * selected cloud points. The loop stops as soon as the translator set becomes inactive.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Data.Data;
using UI.Graphics3D.ViewModels;
using Color = System.Drawing.Color;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CloudToCADGuidepointViewModelTranslator : GraphicsTranslatorBase
    {
        public override Type GetSupportedType()
        {
            return typeof(CloudToCADGuidepointViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            if (!(obj is CloudToCADGuidepointViewModel vm))
            {
                return;
            }
            // Old labels are removed from the scene and the list is emptied before any new ones
            // are added. ToList takes a snapshot so the list is not iterated while entities are
            // being removed.
            var currentGfxList = gfxSet.GetOrAddEntityList();
            foreach (var entity in currentGfxList.ToList())
            {
                entity.Remove();
            }
            currentGfxList.Clear();
            // Only the CAD toy is tested against the filter. A failed test falls back to the cloud
            // picks without checking whether the cloud passes the filter.
            bool eitherPassesFilter = TranslatorSet.Pane.DoesObjectPassFilter(vm.Facade.ViewModelForToy(vm.CADToy));
            if (eitherPassesFilter)
            {
                for (var i = 0; i < vm.SelectedCADMarkers.Count; i++)
                {
                    // When the set goes inactive mid-loop, the method returns at once and keeps
                    // only the labels already added, which the next update removes.
                    if (!TranslatorSet.Active) return;

                    var pt = new NVector(vm.SelectedCADMarkers[i].ComponentInfo.SelectedPointOnModel);
                    // When the model gives no surface normal, the label is oriented along world Z
                    // (0,0,1).
                    var framez = vm.SelectedCADMarkers[i].ComponentInfo.SelectedNormalOnModel != null ?  new NUnitVector(vm.SelectedCADMarkers[i].ComponentInfo.SelectedNormalOnModel) : new NUnitVector(0, 0, 1);
                    // The label is lifted 0.01 along the normal so it sits just off the surface.
                    // For example, a point (1,2,3) with normal (0,0,1) gives a label at
                    // (1,2,3.01).
                    var framex = pt + framez * 0.01;

                    var gfxText = gPro.AddText();
                    gfxText.SizeUnits = TextSizeUnits.Points;
                    gfxText.Frame = new NTransform(framex, framez);
                    // Numbering is 1-based and follows the order of the selected markers.
                    gfxText.Text = $"{i + 1}";
                    gfxText.Size = 10;
                    gfxText.Alignment = TextAlignmentType.Center;
                    gfxText.Font = "Open Sans Bold";
                    gfxText.HitTestable = false;
                    gfxText.Background = true;
                    gfxText.BackgroundColor = Color.White;
                    gfxText.DisplayColor = Color.Black;
                    gfxText.AlwaysOnTop = true;
                    // Only this CAD-marker branch sets Overlay to false; the cloud branch leaves
                    // Overlay at the entity's default.
                    gfxText.Overlay = false;
                    currentGfxList.Add(gfxText);
                    gfxText.Update();
                }
            }
            else
            {
                for (var i = 0; i < vm.SelectedCloudPoints.Count; i++)
                {
                    if (!TranslatorSet.Active) return;

                    var gfxText = gPro.AddText();
                    gfxText.SizeUnits = TextSizeUnits.Points;
                    // The label is placed at the first world point of each cloud selection, so
                    // First() needs every selection to hold at least one point. Only the frame's
                    // translation is set here.
                    gfxText.Frame.SetTranslation(vm.SelectedCloudPoints[i].SelectedPointsInWorld.First().ToNVector());
                    gfxText.Text = $"{i + 1}";
                    gfxText.Size = 10;
                    gfxText.Alignment = TextAlignmentType.Center;
                    gfxText.Font = "Open Sans Bold";
                    gfxText.HitTestable = false;
                    gfxText.Background = true;
                    gfxText.BackgroundColor = Color.White;
                    gfxText.DisplayColor = Color.Black;
                    gfxText.AlwaysOnTop = true;
                    currentGfxList.Add(gfxText);
                    gfxText.Update();
                }
            }

        }
    }
}
