/*
 * Numbers the point picks of a cloud-to-cloud alignment with text labels. The code picks which
 * cloud's picks to show, removes every label drawn before, and adds one label per pick at that
 * pick's first world point. The loop stops early if the translator set becomes inactive.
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
using UI.Interfaces.Data;
using Color = System.Drawing.Color;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CloudToCloudViewModelTranslator : GraphicsTranslatorBase
    {
        public override Type GetSupportedType()
        {
            return typeof(CloudToCloudViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            if (!(obj is CloudToCloudViewModel vm))
            {
                return;
            }
            var currentGfxList = gfxSet.GetOrAddEntityList();
            var picksToDisplay = new List<ICloudSelection>();

            // The cloud-1 picks are shown if the toy of any of them passes the pane filter.
            // Otherwise the cloud-2 picks are shown, without a filter check of their own.
            if (vm.Cloud1SelectedPoints.Any(csp => TranslatorSet.Pane.DoesObjectPassFilter(vm.Facade.ViewModelForToy(csp.CloudToy))))
            {
                picksToDisplay.AddRange(vm.Cloud1SelectedPoints);
            }
            else
            {
                picksToDisplay.AddRange(vm.Cloud2SelectedPoints);
            }

            // Old labels are removed after the picks have been chosen but before any new label is
            // created. The snapshot keeps the list unchanged while it is iterated.
            foreach (var entity in currentGfxList.ToList())
            {
                entity.Remove();
            }
            currentGfxList.Clear();

            for (var i = 0; i < picksToDisplay.Count; i++)
            {
                // Returning here leaves a partial set of labels, which the next update clears.
                if (!TranslatorSet.Active) return;

                var gfxText = gPro.AddText();
                gfxText.SizeUnits = TextSizeUnits.Points;
                // First() needs every pick to contain at least one world point. Only the
                // translation of the default frame is set.
                gfxText.Frame.SetTranslation(picksToDisplay[i].SelectedPointsInWorld.First().ToNVector());
                // Labels are numbered from 1 in the order of picksToDisplay.
                gfxText.Text = $"{i + 1}";
                gfxText.Size = 10;
                gfxText.Alignment = TextAlignmentType.Center;
                gfxText.Font = "Open Sans Bold";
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
