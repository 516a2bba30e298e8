/*
 * Turns an instrument toy view model into 3D graphics entities held in a per-object
 * GraphicsEntitySet, with each kind of entity kept in a slot numbered by EntityID. On each update
 * request it gathers the instrument model's meshes, CAD models and scene objects and rebuilds
 * their entities only when the model id changes. It then places those entities with the current
 * instrument and kinematic transforms. After that it shows, updates or removes a probe marker, a
 * line of sight, the latest scan line, scan buffer point clouds and guidance geometry. State kept
 * between passes lives in the set: the last rendered model id and a LastUpdateState holding the
 * scan buffer read position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using GARSALIA.Instruments;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using InstrumentInterfaces = UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Settings.Instruments;
using UI.Settings.Base;
using UI.Graphics3D;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class InstrumentToyViewModelTranslator : ToyViewModelTranslator
    {
        #region SetupConstants

        /// <summary>
        /// Slot numbers in the GraphicsEntitySet. LastRenderedInstModelId holds a string object
        /// rather than an entity. NBXMeshes, CADModels, SceneObs and ScanBuffers hold entity lists,
        /// and the rest hold single entities.
        /// </summary>
        private enum EntityID : int
        {
            LastRenderedInstModelId = 0,
            NBXMeshes,
            CADModels,
            SceneObs,

            Probe,
            ScanTrace,
            ScanBuffers,

            GuidanceGeom,
            GuidanceArrow,
            LineOfSightToProbe,
            ZeroRadiusTarget,
        }

        /// <summary>
        /// Base point sizes for the scan trace and scan buffer clouds. Both are scaled by the
        /// application's CloudPointSizeMultiplier, so a multiplier of 2 gives 0.020 for the trace
        /// and 0.010 for the buffers.
        /// </summary>
        private const double ScanTracePointSize = 0.010;
        private const double ScanBufferPointSize = ScanTracePointSize / 2;

        #endregion SetupConstants

        public override Type GetSupportedType()
        {
            return typeof(InstrumentToyViewModel);
        }

        /// <summary>
        /// Only the instrument model pieces count toward autoscale; the probe, traces, buffers and
        /// guidance do not. Each list is null until the first update has added it, which is why
        /// each one is checked before it is added.
        /// </summary>
        public override IList<IGraphicsEntity> GetEntitiesForAutoscale(object obj, GraphicsEntitySet gfxSet)
        {
            var nbxMeshes = gfxSet.GetEntityList((int)EntityID.NBXMeshes);
            var cadModels = gfxSet.GetEntityList((int)EntityID.CADModels);
            var sceneObs = gfxSet.GetEntityList((int)EntityID.SceneObs);

            var ret = new List<IGraphicsEntity>();

            if (nbxMeshes != null) ret.AddRange(nbxMeshes);
            if (cadModels != null) ret.AddRange(cadModels);
            if (sceneObs != null) ret.AddRange(sceneObs);
            return ret;
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel,
            IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            // The cast assumes the translator is only called with the type returned by
            // GetSupportedType.
            var vm = (InstrumentToyViewModel)obj;
            var instrumentToy = vm.Toy;
            var graphicsVm = vm.Graphics;

            // Without a model, graphics are first created from the locally stored model data. If a
            // model now exists whose id differs from the last rendered one, its graphics are
            // recreated before the pieces are gathered.
            if (graphicsVm.InstModel == null)
            {
                vm.Graphics.CreateInstrumentGraphics(InstrumentManager.GetLocalModelData(vm.AddInHelper), TranslatorSet.Pane);
            }

            string lastRenderedModelId;

            if (graphicsVm.InstModel != null)
            {
                lastRenderedModelId = gfxSet.GetObject<string>((int)EntityID.LastRenderedInstModelId);

                if (lastRenderedModelId == null || lastRenderedModelId != vm.Graphics.InstModel.ModelId)
                {
                    vm.Graphics.CreateInstrumentGraphics(graphicsVm.InstModel, TranslatorSet.Pane);
                }
            }

            #region GFX_State

            // Kept in the set across passes, so scan buffer reads resume where the previous update
            // stopped.
            var lastUpdateState = gfxSet.GetOrCreateObject(() => new LastUpdateState());

            #endregion GFX_State

            // The pieces come back in model order, each paired with the transform it should be
            // drawn with.
            GetInstrumentModelPieces(vm, instrumentToy,
                out var nbxMeshes,
                out var cadModels,
                out var sceneObs);

            var nbxMeshEntities = gfxSet.GetOrAddEntityList((int)EntityID.NBXMeshes);
            var cadModelEntities = gfxSet.GetOrAddEntityList((int)EntityID.CADModels);
            var sceneObEntities = gfxSet.GetOrAddEntityList((int)EntityID.SceneObs);

            #region Instrument Model Rendering

            var lastInstModelId = gfxSet.GetObject<string>((int)EntityID.LastRenderedInstModelId);

            // Entities are rebuilt only when the model id differs from the one last rendered. The
            // id is stored only after all lists are rebuilt, so if an inactive-translator return
            // cuts this pass short, the next update rebuilds the lists again.
            if (vm.Graphics.InstModel != null && (lastInstModelId == null || lastInstModelId != vm.Graphics.InstModel.ModelId))
            {
                {
                    foreach (var e in nbxMeshEntities) e.Remove();
                    nbxMeshEntities.Clear();
                    foreach (var e in cadModelEntities) e.Remove();
                    cadModelEntities.Clear();
                    foreach (var e in sceneObEntities) e.Remove();
                    sceneObEntities.Clear();

                    var nbxMeshUpdateCount = 0;
                    foreach (var (nbxMesh, units, xform) in nbxMeshes)
                    {
                        if (!TranslatorSet.Active) return;

                        var nbx = new NMesh();
                        // A new mesh is built from the piece and converted from the model's units
                        // to the provider's graphics units, so the source mesh is not converted.
                        nbx.Append(nbxMesh);
                        nbx.Convert(units, gPro.GraphicsUnitsProfile);

                        var gfx = gPro.AddMesh();
                        gfx.SetMesh(nbx);
                        nbxMeshEntities.Add(gfx);

                        nbxMeshUpdateCount++;
                    }

                    var cadModelUpdateCount = 0;
                    foreach (var (cadModel, xform) in cadModels)
                    {
                        if (!TranslatorSet.Active) return;

                        var gfx = gPro.AddCADModel();
                        gfx.CADModel = cadModel;
                        cadModelEntities.Add(gfx);

                        cadModelUpdateCount++;
                    }

                    var sceneObUpdateCount = 0;
                    foreach (var (sceneOb, xform) in sceneObs)
                    {
                        if (!TranslatorSet.Active) return;

                        var gfx = gPro.AddSceneObject();
                        gfx.Data = sceneOb;
                        sceneObEntities.Add(gfx);

                        sceneObUpdateCount++;
                    }

                    // Stored last, after every list has been filled.
                    gfxSet.SetObject((int)EntityID.LastRenderedInstModelId, vm.Graphics.InstModel.ModelId);
                }
            }

            {
                var nbxMeshUpdateCount = 0;
                foreach (var (nbxMesh, units, xform) in nbxMeshes)
                {
                    if (!TranslatorSet.Active) return;

                    var gfx = nbxMeshEntities[nbxMeshUpdateCount++] as IGraphicsMesh;
                    gfx.Frame = new NTransform(xform);
                    GiveEntityNormalToySettings(instrumentToy, vm, gfx);
                    gfx.Update();
                }

                var cadModelUpdateCount = 0;
                foreach (var (cadModel, xform) in cadModels)
                {
                    if (!TranslatorSet.Active) return;

                    var gfx = cadModelEntities[cadModelUpdateCount++] as IGraphicsCADModel;
                    gfx.Frame = new NTransform(xform);
                    // CAD models are drawn without edges or back-face color, and their own colors
                    // are kept because RGB override is off; DeemphasizeGraphicsEntity switches the
                    // override back on.
                    gfx.SuppressEdges = true;
                    gfx.UseBackFaceColor = false;
                    gfx.OverrideColorRGB = false;
                    gfx.DisplayColor = Color.Black;
                    GiveEntityNormalToySettings(instrumentToy, vm, gfx);
                    gfx.Update();
                }

                var sceneObUpdateCount = 0;
                foreach (var (sceneOb, xform) in sceneObs)
                {
                    if (!TranslatorSet.Active) return;

                    var gfx = sceneObEntities[sceneObUpdateCount++] as IGraphicsSceneObject;
                    gfx.Frame = new NTransform(xform);
                    gfx.OverrideColorRGB = false;
                    gfx.DisplayColor = Color.Black;
                    GiveEntityNormalToySettings(instrumentToy, vm, gfx);
                    gfx.Update();
                }
            }

            #endregion Instrument Model Rendering

            var addInAdapter = vm.LiveInstrumentVM;
            // Both the add-in and the live adapter are needed; without them neither the probe nor
            // the scan trace is shown.
            var instConnected = vm.AddInHelper?.AddIn != null && addInAdapter != null;
            bool showProbePosition = false;
            bool showScanTrace = false;

            // Sets at most one of the two flags. Outside scan mode the probe is shown. In scan
            // mode the trace is shown only once a scan line exists. RCMM and VisionCMM instruments
            // also have to report ReadyToMeasure.
            void DetermineProbeScanVis()
            {
                if (!instConnected) return;

                if (vm.Type == InstType.RCMM || vm.Type == InstType.VisionCMM)
                {
                    if (!addInAdapter.ReadyToMeasure) return;
                }

                if (addInAdapter.MeasureMode != InstrumentMeasurementType.Scan)
                {
                    showProbePosition = true;
                }
                else
                {
                    if (instrumentToy.LastScanLine != null) showScanTrace = true;
                }
            }

            DetermineProbeScanVis();

            #region Probe

            // Single Point Target
            {
                var probePosition = instrumentToy.LastPositionUpdate.Point;

                var sphereProbe = (IGraphicsSphere)gfxSet.GetEntity((int)EntityID.Probe);
                var pointProbe = (IGraphicsPoint)gfxSet.GetEntity((int)EntityID.ZeroRadiusTarget);

                // The probe also needs the pane's ShowProbes setting; otherwise both probe
                // entities are removed and their slots emptied.
                if (showProbePosition && PaneVm.GraphicSettings.ShowProbes)
                {
                    var radius = addInAdapter.ProbeRadius;

                    IGraphicsEntity drawer;
                    // A zero radius cannot be drawn as a sphere, so an 8-pixel red plus marker is
                    // used instead. Only one of the two entities exists at a time, and switching
                    // kinds removes the other and empties its slot.
                    if (radius.IsZeroWithinTolerance())
                    {
                        if (sphereProbe != null)
                        {
                            sphereProbe.Remove();
                            gfxSet.SetEntity((int)EntityID.Probe, null);
                        }

                        sphereProbe?.Remove();

                        if (pointProbe == null)
                        {
                            pointProbe = gPro.AddPoint();
                            gfxSet.SetEntity((int)EntityID.ZeroRadiusTarget, pointProbe);
                            pointProbe.PointMarkerType = PointMarkerType.Plus;
                            pointProbe.PointSizeUnits = PointSizeUnits.Pixels;
                            pointProbe.PointSize = 8;
                            pointProbe.DisplayColor = Color.FromArgb(255, 255, 0, 0);
                        }

                        drawer = pointProbe;
                    }
                    else
                    {
                        if (pointProbe != null)
                        {
                            pointProbe.Remove();
                            gfxSet.SetEntity((int)EntityID.ZeroRadiusTarget, null);
                        }

                        pointProbe?.Remove();

                        // The sphere's radius and color are set on every update, so a change of
                        // the probe radius to another nonzero value resizes and recolors it.
                        // Probes of at least 0.249 are drawn gray, and smaller ones translucent
                        // dark red.
                        if (sphereProbe == null)
                        {
                            sphereProbe = gPro.AddSphere();
                            gfxSet.SetEntity((int)EntityID.Probe, sphereProbe);
                            sphereProbe.Overlay = true;
                        }

                        sphereProbe.Radius = radius;
                        sphereProbe.DisplayColor = radius >= 0.249 ? Color.FromArgb(128, 128, 128, 128) : Color.FromArgb(128, 139, 0, 0);

                        drawer = sphereProbe;
                    }
                    
                    // Settings shared by both kinds of marker. The frame is moved to the last
                    // reported probe point on every pass.
                    drawer.HitTestable = false;
                    drawer.UserData = vm;
                    drawer.Frame = new NTransform(probePosition);
                    drawer.Update();
                }
                else
                {
                    if (sphereProbe != null)
                    {
                        sphereProbe.Remove();
                        gfxSet.SetEntity((int)EntityID.Probe, null);
                    }

                    if (pointProbe != null)
                    {
                        pointProbe.Remove();
                        gfxSet.SetEntity((int)EntityID.ZeroRadiusTarget, null);
                    }
                }
            }

            #endregion Probe

            #region Probe Line of Sight

            // The line is removed when drawing is switched off, the probe is hidden or the toy is
            // not visible, and it is created again when all three allow it.
            if (vm.LinesOfSightMakeSense)
            {
                var probeLineOfSight = (IGraphicsLine) gfxSet.GetEntity((int) EntityID.LineOfSightToProbe);

                if (!vm.DrawLinesOfSight || !showProbePosition || vm.VisibilityState != VisibilityState.Visible)
                {
                    probeLineOfSight?.Remove();
                    gfxSet.SetEntity((int)EntityID.LineOfSightToProbe, null);
                }
                else
                {
                    if (probeLineOfSight == null)
                    {
                        // The line is created through the set with AddLine as the factory; color,
                        // hit testing and thickness are set only at creation.
                        probeLineOfSight = (IGraphicsLine) gfxSet.GetOrCreateEntity((int) EntityID.LineOfSightToProbe,
                            gPro.AddLine);

                        probeLineOfSight.DisplayColor = Color.Chartreuse;
                        probeLineOfSight.HitTestable = false;
                        probeLineOfSight.LineThicknessInPixels = 1;
                    }

                    // Runs from the instrument origin to the probe point. For a start of (0,0,0)
                    // and a probe at (3,4,0), the direction is (0.6,0.8,0) and the length is 5.
                    var startPoint = instrumentToy.InstTrans.GetTranslation();
                    var normal = instrumentToy.LastPositionUpdate.Point - startPoint;

                    probeLineOfSight.Frame = new NTransform(startPoint, normal.ToUnitVector());
                    probeLineOfSight.Length = normal.Length();
                    probeLineOfSight.Update();
                }
            }

            #endregion Probe Line of Sight

            // A single cloud in the ScanTrace slot is reused across passes. It is emptied and
            // refilled with the latest scan line, so it never accumulates earlier lines.
            var ptCloud = (IGraphicsPointCloud) gfxSet.GetEntity((int) EntityID.ScanTrace);
            
            #region Scan Line

            if (showScanTrace)
            {
                if (ptCloud == null)
                {
                    ptCloud = gPro.AddPointCloud();
                    gfxSet.SetEntity((int) EntityID.ScanTrace, ptCloud);

                    ptCloud.UserData = vm;
                    ptCloud.DisplayColor = Color.Chartreuse;
                    ptCloud.PointMarker = CloudPointMarkerType.Plus;
                    ptCloud.PointSizeUnits = CloudPointSizeUnits.Pixels;
                    ptCloud.HitTestable = false;
                }
                else
                {
                    ptCloud.Clear();
                }

                ptCloud.Add(instrumentToy.LastScanLine.points);
                // Scan points are given in the instrument frame, so the cloud takes the full
                // instrument transform.
                ptCloud.Frame = new NTransform(instrumentToy.InstTrans);
                ptCloud.PointSize = OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.CloudPointSizeMultiplier * ScanTracePointSize;
                ptCloud.Update();
            }
            else
            {
                // The entity is removed here but keeps its slot; the next Update puts it back
                // in the scene.
                ptCloud?.Remove();
            }

            #endregion Scan Line
            
            #region Scan Buffers

            // The live adapter's buffer is used first, and the work space buffer from the facade
            // is the fallback.
            var incomingScanBuffer = addInAdapter?.IncomingScanBuffer;

            if (incomingScanBuffer == null)
            {
                var fennoVan = vm?.Facade?.FennoVanWorkSpaceViewModel;

                if (fennoVan != null)
                {
                    incomingScanBuffer = fennoVan.GetFennoVanScanBuffer();
                }
            }

            // With no buffer, all buffer clouds are removed and the list is emptied, unlike the
            // trace cloud, which keeps its slot.
            if (incomingScanBuffer == null)
            {
                var scanBufferEntities = gfxSet.GetEntityList((int)EntityID.ScanBuffers);
                if (scanBufferEntities != null)
                {
                    foreach (var e in scanBufferEntities)
                    {
                        e.Remove();
                    }
                    scanBufferEntities.Clear();
                }
            }
            else
            {
                // Asks only for lines after the stored revision and line. The returned position is
                // stored straight away so the next pass continues from it.
                var pulledData = incomingScanBuffer.GetNewLines(
                    lastUpdateState.lastScanBufferRevisionLevel,
                    lastUpdateState.lastScanLinePulled);

                lastUpdateState.lastScanBufferRevisionLevel = pulledData.LastRevisionLevelPulled;
                lastUpdateState.lastScanLinePulled = pulledData.LastLinePulled;

                var scanBufferEntities = gfxSet.GetOrAddEntityList((int)EntityID.ScanBuffers);

                // When the pull reports new data, every existing cloud is dropped, so the lines
                // pulled in this call start fresh clouds.
                if (pulledData.NewData)
                {
                    foreach (var e in scanBufferEntities)
                    {
                        e.Remove();
                    }
                    scanBufferEntities.Clear();
                }

                {
                    // New lines are appended to the most recent cloud, which is null when the list
                    // is empty.
                    var cloud = scanBufferEntities.LastOrDefault() as IGraphicsPointCloud;

                    foreach (var newLine in pulledData.ScanLines)
                    {
                        if (!TranslatorSet.Active) return;

                        // A line that would push a cloud past 500000 points starts a new cloud.
                        // With 499,900 points and a 200-point line the total is 500,100, so a new
                        // cloud is made; a total of exactly 500000 stays in the current cloud. The
                        // long sum avoids int overflow.
                        if (cloud == null || (ulong)((long)cloud.GetPointCount() + newLine.points.Count) > 500000)
                        {
                            if (cloud != null)
                            {
                                // A full cloud is switched to static mode, and only the newest
                                // cloud stays dynamic while it still takes points.
                                cloud.PerfMode = CloudPerformanceMode.Static;
                            }

                            cloud = gPro.AddPointCloud();
                            scanBufferEntities.Add(cloud);

                            cloud.UserData = vm;
                            cloud.DisplayColor = Color.Green;
                            cloud.HitTestable = false;
                            cloud.PointMarker = CloudPointMarkerType.Box;
                            cloud.PointSizeUnits = CloudPointSizeUnits.Pixels;
                            cloud.PerfMode = CloudPerformanceMode.Dynamic;
                        }

                        cloud.Add(newLine.points);
                    }

                    // Every buffer cloud gets its frame and point size each pass, so changes to
                    // the instrument transform or the size multiplier reach older clouds too.
                    foreach (var e in scanBufferEntities)
                    {
                        if (e is IGraphicsPointCloud cl)
                        {
                            cl.Frame = new NTransform(instrumentToy.InstTrans);
                            cl.PointSize = OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.CloudPointSizeMultiplier * ScanBufferPointSize;
                            cl.Update();
                        }
                    }
                }
            }

            #endregion Scan Buffers

            #region Probe Hit Normal

            // Draws the material guidance object.
            {
                var guidanceGeometry = gfxSet.GetEntity((int) EntityID.GuidanceGeom);
                var guidanceArrow = (IGraphicsPolyCylinder) gfxSet.GetEntity((int) EntityID.GuidanceArrow);

                // A true result means no guidance should be shown, so both entities are removed.
                // While the scan trace is shown, the short-circuit skips the guidance update
                // altogether.
                if (showScanTrace || UpdateGuidanceGeometry(guidanceGeometry, guidanceArrow, instrumentToy, vm, gPro, gfxSet))
                {
                    guidanceGeometry?.Remove();
                    guidanceArrow?.Remove();
                }
            }

            #endregion Probe Hit Normal
        }

        /// <summary>
        /// Returns true when guidance cannot be drawn and the caller should remove it, and false
        /// after drawing it. The geometry entity is replaced in its slot whenever the needed shape
        /// changes.
        /// </summary>
        private static bool UpdateGuidanceGeometry(IGraphicsEntity guidanceGeometry,
                                                   IGraphicsPolyCylinder guidanceArrow,
                                                   Instrument instrumentToy,
                                                   IInstrumentToyViewModel instToyVm,
                                                   IGraphicsProvider gPro,
                                                   GraphicsEntitySet gfxSet)
        {
            // Also true when LiveInstrument is null, because a null compared with true is not
            // equal.
            if (instToyVm.LiveInstrument?.PrimaryHudModel != true)
            {
                return true;
            }

            Ray guidanceRayWithUnits = null;
            PointToy guidancePoint = null;
            PointBehaviorSettingsViewModel guidanceSettings = default;
            var drawLargerThanMax = false;
            var drawSmallerThanMin = false;

            // The controller fills the ray, the target point, the settings and the limit flags.
            // Guidance is given up unless it reports valid and the ray has a length.
            if (!((MeasurementController)instToyVm.MeasurementController)
                    .IsGuidanceEnabledAndValid(ref guidanceRayWithUnits, ref guidancePoint, out guidanceSettings, out drawLargerThanMax, out drawSmallerThanMin) ||
                !guidanceRayWithUnits.Length.HasValue)
            {
                return true;
            }

            // Ray length minus the guidance value. A length of 5 with a value of 0.5 gives 4.5; a
            // length of 0.3 gives -0.2, and no arrow is drawn.
            var distanceFromTarget = (double)guidanceRayWithUnits.Length.Value - guidanceSettings.GuidanceValue;
            // Translucent green when drawLargerThanMax is set, translucent red otherwise.
            var col = drawLargerThanMax ? Color.FromArgb(128, 0,   255, 0) : Color.FromArgb(128, 255, 0,   0);

            // Draw some visual indication of what we're going to hit
            {
                // Without a surface normal the target is shown as a sphere at the point, with the
                // guidance value as its radius. With a normal it is shown as a cylinder along that
                // normal.
                if (guidancePoint.Normal == null)
                {
                    IGraphicsSphere sphDraw;
                    // If the existing geometry is not a sphere, it is removed and a new sphere
                    // takes the same slot.
                    if (!(guidanceGeometry is IGraphicsSphere))
                    {
                        guidanceGeometry?.Remove();
                        sphDraw = gPro.AddSphere();
                        gfxSet.SetEntity((int) EntityID.GuidanceGeom, sphDraw);
                        sphDraw.HitTestable = false;
                    }
                    else
                    {
                        sphDraw = (IGraphicsSphere) guidanceGeometry;
                    }

                    sphDraw.Frame = new NTransform(guidancePoint.Transform);
                    sphDraw.Radius = guidanceSettings.GuidanceValue;
                    
                    sphDraw.DisplayColor = col;
                    sphDraw.Update();
                }
                else
                {
                    IGraphicsCylinder cylDraw;
                    // The length of 3 is set only on creation. The frame below relies on it,
                    // placing the origin 1.5 units back along the normal, half that length.
                    if (!(guidanceGeometry is IGraphicsCylinder))
                    {
                        guidanceGeometry?.Remove();
                        cylDraw = gPro.AddCylinder();
                        gfxSet.SetEntity((int)EntityID.GuidanceGeom, cylDraw);
                        cylDraw.HitTestable = false;
                        cylDraw.Length = 3;
                    }
                    else
                    {
                        cylDraw = (IGraphicsCylinder)guidanceGeometry;
                    }

                    // Stubby cylinder aligned with the surface normal to draw the "inside" of the tolerance
                    // field which you might hit.
                    var newFrame = new NTransform(guidancePoint.Point - guidancePoint.Normal * (3 * 0.5),
                        guidancePoint.Normal);

                    cylDraw.Frame = newFrame;
                    cylDraw.Radius = guidanceSettings.GuidanceValue;

                    cylDraw.DisplayColor = col;
                    cylDraw.Update();
                }
            }
            
            // Draw the arrow if needed
            if (distanceFromTarget <= 0)
            {
                guidanceArrow?.Remove();
                return false;
            }

            // The arrow's color, hit testing and two-point layout are set only when it is created;
            // later passes move only its points.
            if (guidanceArrow == null)
            {
                guidanceArrow = gPro.AddPolyCylinder();
                gfxSet.SetEntity((int) EntityID.GuidanceArrow, guidanceArrow);
                guidanceArrow.HitTestable = false;
                guidanceArrow.DisplayColor = col;
                guidanceArrow.Points = new List<NVector>(2) {new NVector(), new NVector()};
                // Radii run from 0.1 at the start point down to 0 at the end, so the tube tapers
                // to a point.
                guidanceArrow.Radii = new List<double>() {0.1, 0};
            }

            guidanceArrow.Points[0] = guidanceRayWithUnits.startPoint;
            // The tip lies distanceFromTarget along the ray normal. With a start of (0,0,0), a
            // normal of (0,0,1) and a distance of 4.5, the tip is at (0,0,4.5).
            guidanceArrow.Points[1] = guidanceRayWithUnits.startPoint + guidanceRayWithUnits.normal * distanceFromTarget;

            guidanceArrow.Update();
            return false;
        }

        /// <summary>
        /// Does nothing when IsDeemphasizedOverride is false. Otherwise CAD models and scene
        /// objects, which the rendering pass leaves with RGB override off, get it switched on so
        /// the translucent gray color is applied.
        /// </summary>
        protected override void DeemphasizeGraphicsEntity(IGraphicsEntity gfx, bool isCurrentTargetNomOrActual)
        {
            if (TranslatorSet.IsDeemphasizedOverride == false) return;

            if (gfx is IGraphicsCADModel gfxCAD)
            {
                gfxCAD.OverrideColorRGB = true;
            }
            else if (gfx is IGraphicsSceneObject gfxScn)
            {
                gfxScn.OverrideColorRGB = true;
            }
            gfx.DisplayColor = Color.FromArgb(85, 100, 100, 100);
        }

        #region Static_Functions

        /// <summary>
        /// Pairs each instrument model with its prepared graphics piece by position. Entries in
        /// InstModelPieces are used in order, one for each NBX or CAD model, and other models use
        /// none. Every piece is given the instrument transform without scale, multiplied by that
        /// model's kinematic transform when there is one.
        /// </summary>
        private static void GetInstrumentModelPieces(IInstrumentToyViewModel vm, Instrument inst,
            out List<Tuple<NMesh, UnitsProfile, NTransform>> nbxMeshes,
            out List<Tuple<CADModel, NTransform>> cadModels,
            out List<Tuple<object, NTransform>> sceneObs)
        {
            nbxMeshes = new List<Tuple<NMesh, UnitsProfile, NTransform>>();
            cadModels = new List<Tuple<CADModel, NTransform>>();
            sceneObs = new List<Tuple<object, NTransform>>();

            var data = vm.Graphics.InstModelPieces;
            int dataC = 0;
            
            // A copy is taken so removing the scale does not change the instrument's own
            // transform.
            var origScale = inst.InstTrans.MakeCopy();
            origScale.RemoveScale();
            var instScale = origScale;

            var lastKinematicModels = inst.LastKinematicModel?.ToList();

            for (var modelIndex = 0; vm.Graphics.InstModel != null && modelIndex < vm.Graphics.InstModel.Models.Count; modelIndex++)
            {
                var go = vm.Graphics.InstModel.Models[modelIndex];

                // Kinematic transforms are used only when their count matches the model count.
                // Otherwise instScale stays the unscaled instrument transform.
                if ((lastKinematicModels?.Count ?? 0) == vm.Graphics.InstModel.Models.Count)
                {
                    instScale = origScale * inst.LastKinematicModel[modelIndex];
                }

                if (go is NbxInstrumentModelData nbxmd)
                {
                    // The data index moves on whenever an entry exists, even if it is not a mesh
                    // list or its mesh count differs from MeshData. In that case the model adds no
                    // meshes but still uses up its entry.
                    if (data != null && data.Count > dataC && data[dataC++] is IList<NMesh> msh && msh.Count == nbxmd.MeshData.Count)
                    {
                        int q = 0;
                        foreach (var cm in nbxmd.MeshData)
                        {
                            var gm = msh[q++];
                            nbxMeshes.Add(new Tuple<NMesh, UnitsProfile, NTransform>(gm, nbxmd.Units, instScale));
                        }
                    }
                }

                if (go is CADInstrumentModelData gdmd)
                {
                    if (data != null && data.Count > dataC)
                    {
                        // A CADModel piece goes to the CAD list. Any other entry is passed on as a
                        // scene object, and the index advances either way.
                        var cad = data[dataC] as CADModel;
                        if (cad != null)
                        {
                            cadModels.Add(new Tuple<CADModel, NTransform>(cad, instScale));
                        }
                        else
                        {
                            sceneObs.Add(new Tuple<object, NTransform>(data[dataC], instScale));
                        }
                        dataC++;
                    }
                }
            }
                    
        }

        #endregion Static_Functions

        /// <summary>
        /// Read position in the incoming scan buffer, kept between updates. Both fields start at 0
        /// for a new toy and are overwritten with the values GetNewLines returns.
        /// </summary>
        private class LastUpdateState
        {
            public long lastScanBufferRevisionLevel = 0;
            public int lastScanLinePulled = 0;
        }
    }
}
