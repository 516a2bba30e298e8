/*
 * Renders a cloud toy as one point-cloud entity. A per-set state object records what was last
 * drawn, so unchanged data is not uploaded again. Points are reloaded only when the toy revision
 * changes or the entity is new. Colors are recomputed when the points, the color revision, the
 * colorization mode or the selection change. Selected points are then painted in the provider's
 * select color on top. The frame, the clipping planes, the point size (which the parent bundle can
 * override) and the toy styling are applied on every update.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;
using UI.Data.Data.Color;
using UI.Data.Extensions;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CloudToyViewModelTranslator : PhysicalToyViewModelTranslator
    {
        /// <summary>
        /// Shared by all instances; it is used only through Debug.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CloudToyViewModelTranslator");

        /// <summary>
        /// Calls to Debug are removed at compile time unless ENABLE_LOGGING is defined where they
        /// are called.
        /// </summary>
        [Conditional("ENABLE_LOGGING")]
        void Debug(string s)
        {
            logger.Debug(s);
        }

        public override Type GetSupportedType()
        {
            return typeof(CloudToyViewModel);
        }

        /// <summary>
        /// Stored in the graphics set through GetOrCreateObject and compared with the toy and view
        /// model on each update. It is dropped together with the set when the toy is hidden.
        /// </summary>
        private class LastUpdateState
        {
            public long ToyRevisionLevel;
            public long ColorRevisionLevel;
            public int LastKnownPointCount;
            public List<ulong> LastSelectedPoints;
            public ColorizationMode DesiredColorizationMode;
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            var vm = (CloudToyViewModel)obj;
            var toy = vm.Toy;
            if (toy == null)
            {
                return;
            }
            var gfxEntity = (IGraphicsPointCloud)gfxSet.GetEntity();
            // A hidden, invalid or empty cloud removes the entity and clears the set, including
            // the saved state, so the next visible update starts fresh.
            if (!(toy.Valid && ShowAsVisible(vm) && toy.HasPoints()))
            {
                if (gfxEntity != null)
                {
                    gfxEntity.Remove();
                }
                gfxSet.Clear();
                return;
            }
            var drawnResults = gfxSet.GetOrCreateObject(() => new LastUpdateState());

            var toyStateChanged = toy.RevisionLevel != drawnResults.ToyRevisionLevel;
            if (gfxEntity == null)
            {
                gfxEntity = (IGraphicsPointCloud)gfxSet.GetOrCreateEntity(gPro.AddPointCloud);
                gfxEntity.PointMarker = CloudPointMarkerType.Dot;
                gfxEntity.PointSizeUnits = CloudPointSizeUnits.World;
                gfxEntity.UserData = vm;
                // A new entity has no points yet, so a point upload is forced whatever the saved
                // revision says.
                toyStateChanged = true;
            }

            var newToyRevision = toy.RevisionLevel;

            #region Colorization

            var currentColorRevision = vm.GetColorRevision();
            var facade = vm.Facade;

            var selectedIndicies = facade.SelectionManager.GetSelectedIndicies(vm.Toy);
            var desiredColorizationMode = DesiredColorizationMode(facade, toy, vm);
            // Any reason to reload the points also forces recoloring, because SetPointColors needs
            // the colors to match the newly loaded points.
            var distingishRecolorizeCase = toyStateChanged || currentColorRevision != drawnResults.ColorRevisionLevel || drawnResults.DesiredColorizationMode != desiredColorizationMode;
            // Selection is treated as changed unless a non-empty earlier selection is shown to
            // match. Coming from an empty saved selection therefore repaints any current
            // selection.
            var selectionStateChanged = true;
            if (!distingishRecolorizeCase && drawnResults.LastSelectedPoints?.Any() == true)
            {
                selectionStateChanged = !selectedIndicies.HasSameContentAs(drawnResults.LastSelectedPoints);
                if (selectionStateChanged)
                {
                    distingishRecolorizeCase = true;
                }
            }

            // The saved selection is updated before drawing, so it always reflects the latest
            // query even if nothing else changes.
            drawnResults.LastSelectedPoints = selectedIndicies;
            if (toyStateChanged)
            {
                drawnResults.ToyRevisionLevel = newToyRevision;
                gfxEntity.Clear();
                var points = toy.GetAllPointsInCloudFrame();
                gfxEntity.Add(points);
                gfxEntity.Update();
                // The point count is saved so that values and colors can be checked against it
                // below. A null point list counts as 0.
                drawnResults.LastKnownPointCount = points?.Count ?? 0;
            }

            if (distingishRecolorizeCase)
            {
                drawnResults.ColorRevisionLevel = currentColorRevision;
                drawnResults.DesiredColorizationMode = desiredColorizationMode;
                var colors = (IList<Color>)null;
                var values = toy.GetAllValues();
                // Colors are built only when there is exactly one value per point. For example,
                // 1000 points with 998 values gives no colors, and the points fall back to
                // uncolored.
                if (values?.Count == drawnResults.LastKnownPointCount)
                {
                    colors = vm.GetColors(values);
                    colors = AdjustColorSettingsBasedOnColorizationMode(colors, desiredColorizationMode);
                }
                // The colors are checked again after the mode adjustment. A list of the wrong
                // length removes per-point colors instead of applying them partly.
                if (colors?.Count == drawnResults.LastKnownPointCount)
                {
                    gfxEntity.SetPointColors(colors);
                }
                else
                {
                    gfxEntity.RemovePointColors();
                }
            }

            // The selection highlight is painted after any recoloring, so it stays on top of the
            // value colors. It is skipped when a matching selection is already drawn.
            if (selectedIndicies?.Any() == true && selectionStateChanged)
            {
                gfxEntity.SetPointColors(selectedIndicies, gPro.SelectColor);
            }

            #endregion

            gfxEntity.Frame = toy.GetCloudToWorldOrIdentity();
            gfxEntity.ClippingPlanes = toy.GetClippingPlanesInCloudFrameWithoutWedge();
            var pointSize = vm.CloudPointSize;
            // When the cloud belongs to a bundle with a view model, the bundle's point size
            // replaces the cloud's own.
            var overparent = toy.GetCloudBundle(false)?.GetViewModel<CloudBundleViewModel>();
            if (overparent != null)
            {
                pointSize = overparent.CloudPointSize;
            }
            // The global multiplier scales the chosen size. For example, a multiplier of 2 and a
            // size of 0.5 give a point size of 1 world unit.
            gfxEntity.PointSize = OverwriteSettingsProfile<ApplicationSettings>.Instance.CloudPointSizeMultiplier * pointSize;
            GiveEntityNormalToySettings(toy, vm, gfxEntity);
            gfxEntity.Update();
        }

        protected override void DeemphasizeGraphicsEntity(IGraphicsEntity gfx, bool isCurrentTargetNomOrActual)
        {

            // The method does nothing unless the set's deemphasize override equals false.
            // Otherwise it paints the whole cloud opaque grey (100,100,100), whatever
            // isCurrentTargetNomOrActual is.
            if (TranslatorSet.IsDeemphasizedOverride == false)
            {
                return;
            }
            gfx.DisplayColor = Color.FromArgb(255, 100, 100, 100);
        }

        private enum EntityID
        {
            Cloud = 0
        };

    }
}
