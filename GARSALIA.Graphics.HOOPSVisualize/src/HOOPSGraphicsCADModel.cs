/*
 * Shows an imported CAD model in a HOOPS scene. It controls edge visibility, face and line
 * colours, back faces, clipping planes and whether PMI is shown. PushToScene takes the segment
 * from the provider's segment manager. On the first push with an Exchange model, it activates the
 * model's default capture and copies that view's style conditions. It then builds a "custom attrs"
 * subsegment that includes the model segment, deletes point-only shells and scales the model.
 * Later pushes only rerun UpdateSegmentAttributes, which clears and reapplies every override and
 * hides PMI by moving its keys into a separate root segment. InnerRemove deletes the include, the
 * view, the attribute segment and any hidden-PMI segment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using HPS;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using HPS_CADModel = HPS.CADModel;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Implements IGraphicsCADModel using HOOPS
    /// </summary>
    internal class HOOPSGraphicsCADModel : HOOPSGraphicsContainer, IGraphicsCADModel
    {
        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="graphicsProvider">the graphics provider</param>
        public HOOPSGraphicsCADModel(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
            SuppressEdges = false;
            DisplayColor = Color.FromArgb(255, Color.White);
            UseBackFaceColor = false;
            BackFaceColor = Color.FromArgb(255, Color.Magenta);
            // The list starts empty. UpdateSegmentAttributes still checks for null because the
            // public setter can assign null.
            ClippingPlanes = new List<GARSALIA.Geometry.Plane>();
        }

        /// <summary>
        /// Logger instance
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(HOOPSGraphicsCADModel));

        /// <summary>
        /// The CADModel
        /// </summary>
        public GARSALIA.CAD.CADModel? CADModel { get; set; }

        /// <summary>
        /// Whether to suppress the edges of the model
        /// </summary>
        public bool SuppressEdges { get; set; }

        /// <summary>
        /// Whether the display colour overrides the colours of the model
        /// </summary>
        public bool OverrideColorRGB { get; set; }

        /// <summary>
        /// Whether to use the back face colour
        /// </summary>
        public bool UseBackFaceColor { get; set; }

        /// <summary>
        /// The back face colour
        /// </summary>
        public Color BackFaceColor { get; set; }

        /// <summary>
        /// The planes the model is clipped by
        /// </summary>
        public IList<GARSALIA.Geometry.Plane> ClippingPlanes { get; set; }

        /// <summary>
        /// Segment holding the custom attributes and the include of the imported model
        /// </summary>
        private SegmentKey? _attrKey { get; set; }

        /// <summary>
        /// The view activated from the imported model
        /// </summary>
        private View? _importedView;

        /// <summary>
        /// The include of the imported model segment
        /// </summary>
        private IncludeKey? _importedModelInclude;

        /// <summary>
        /// File extensions of formats which need perimeter edges shown.
        /// </summary>
        private static HashSet<string> _formatsWhichNeedPerimEdges = new HashSet<string>(new[] { @".WRL", @".VRML", @".U3D", @".STL", @".IFC", @".IFCZIP", @".3DXML" });

        /// <summary>
        /// Tool for debugging, export the CADModel as an HSF for further review
        /// This can be helpful when the CAD is being transformed by say the element rotation, 
        /// as you can re-import the entire thing with the correct transformation already applied
        /// and eliminate STEP parsing from the debugging process. This is also helpful for testing platformance differences
        /// between HSF vs the various step importers
        /// </summary>
        public void DumpCADAsHSF()
        {
            // The file goes to an ExportedCAD folder on the desktop and takes the model's file
            // name with an .hsf extension, so part.step becomes part.hsf. CADModel, SegKey and
            // _attrKey must already be set by PushToScene, or the null-forgiving dereferences
            // below throw.
            string exportDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),@"ExportedCAD");
            Directory.CreateDirectory(exportDirectory);
            string targetPath = Path.Combine(exportDirectory, Path.GetFileNameWithoutExtension(CADModel!.FileName)) + @".hsf";
            if (File.Exists(targetPath))
                File.Delete(targetPath);
            // The edge and back-face flags are saved and switched off so the exported segment
            // carries neither. They are restored after the export.
            bool backupSupressEdges = SuppressEdges;
            bool backupBackFace = UseBackFaceColor;
            SuppressEdges = true;
            UseBackFaceColor = false;
            UpdateSegmentAttributes();
            // SegKey's modelling matrix is replaced with a default-constructed NTransform,
            // converted element by element from double to float in column-major order.
            float[] asColMajorArray = new NTransform().GetAsColMajorArray().Select<double, float>(x => (float)x).ToArray();
            SegKey!.GetModellingMatrixControl()
                .SetElements(asColMajorArray);
            // This removes the face colour or alpha override and its locks that
            // UpdateSegmentAttributes put on the attribute segment, so the export keeps the
            // model's own face materials.
            _attrKey!.GetMaterialMappingControl()
                .UnsetFaceMaterial();
            _attrKey.GetAttributeLockControl()
                .UnsetLock(AttributeLock.Type.MaterialFaceDiffuseColor)
                .UnsetLock(AttributeLock.Type.MaterialFaceDiffuseAlpha);

            // The export task is waited on, so the call blocks until the file is written.
            HPS.Stream.File.Export(targetPath, SegKey, new HPS.Stream.ExportOptionsKit()).Wait();
            SuppressEdges = backupSupressEdges;
            UseBackFaceColor = backupBackFace;
            // Reapplying the attributes with the restored flags also restores the face colour
            // overrides removed before the export.
            UpdateSegmentAttributes();
        }

        /// <summary>
        /// Produce a tag for the graphics entity created group
        /// </summary>
        /// <returns></returns>
        public override string GetSegmentGroupTags()
        {
            // For example, serial number 3 and file part.step give "CAD Model 3,part.step".
            // CADModel must be non-null.
            return $"CAD Model {SerialNum},{CADModel!.FileName}";
        }

        /// <summary>
        /// Create and set segment attributes
        /// </summary>
        protected override void UpdateSegmentAttributes()
        {
            // Both segments exist only after the first PushToScene with an Exchange model, so
            // before that nothing is applied.
            if (SegKey == null || _attrKey == null)
                return;
            SegKey.CheckHPSObject();
            _attrKey.CheckHPSObject();

            // Each call clears every attribute on the attribute segment and every cutting section
            // on SegKey before setting them again. Without this, the planes inserted below would
            // pile up on each call, and settings from an earlier display mode would linger.
            SegmentKey attrKey = _attrKey;
            attrKey.GetMaterialMappingControl()
                .UnsetEverything();
            attrKey.GetDrawingAttributeControl()
                .UnsetEverything();
            attrKey.GetAttributeLockControl()
                .UnsetEverything();
            attrKey.GetVisibilityControl()
                .UnsetEverything();
            SegmentKey segKey = SegKey;
            segKey.GetCuttingSectionAttributeControl()
                .UnsetEverything();
            segKey.Flush(Search.Type.CuttingSection, Search.Space.SegmentOnly);

            // The base class applies its attributes after the clear, and the overrides below then
            // build on them.
            base.UpdateSegmentAttributes();

            // Edges, perimeter edges and lines start off, and only lines are switched back on
            // according to the mode.
            attrKey.GetVisibilityControl()
                .SetEdges(false)
                .SetPerimeterEdges(false)
                .SetLines(false);
            // In ShadedWithEdges and Artistic modes, lines are shown even when SuppressEdges is
            // set. In other modes, lines show only when SuppressEdges is false.
            if (_graphicsProvider.DisplayMode == DisplayMode.ShadedWithEdges || _graphicsProvider.DisplayMode == DisplayMode.Artistic)
            {
                attrKey.GetVisibilityControl()
                    .SetLines(true);
            }
            else
            {
                attrKey.GetVisibilityControl()
                    .SetLines(!SuppressEdges);
            }

            // Perimeter edges are switched on only in these modes and only for the listed formats.
            // They then follow the line visibility just chosen; everywhere else they stay off.
            if (_graphicsProvider.DisplayMode == DisplayMode.ShadedWithEdges ||
                _graphicsProvider.DisplayMode == DisplayMode.Artistic ||
                _graphicsProvider.DisplayMode == DisplayMode.ShadedWithEdges)
            {
                // The extension is upper-cased because the set uses the default case-sensitive
                // comparer. For example, model.ifczip becomes .IFCZIP, which matches.
                string ext = Path.GetExtension(CADModel!.FileName).ToUpper();
                if (_formatsWhichNeedPerimEdges.Contains(ext))
                {
                    // This reads back the line visibility set just above.
                    attrKey.GetVisibilityControl()
                        .ShowLines(out bool visible);
                    attrKey.GetVisibilityControl()
                        .SetPerimeterEdges(visible);
                }
            }

            // Locking these attributes stops the included model's own visibility settings from
            // overriding the ones set here.
            attrKey.GetAttributeLockControl()
                .SetLock(AttributeLock.Type.VisibilityEdges)
                .SetLock(AttributeLock.Type.VisibilityPerimeterEdges)
                .SetLock(AttributeLock.Type.VisibilityLines);
            // With OverrideColorRGB, the whole display colour replaces the model's face colours.
            // Otherwise only its alpha is applied, so the model keeps its own colours but takes
            // the display colour's transparency.
            RGBAColor color = DisplayColor.GetHPSColorRGBA();
            if (OverrideColorRGB)
            {
                attrKey.GetMaterialMappingControl()
                    .SetFaceColor(color);
                attrKey.GetAttributeLockControl()
                    .SetLock(AttributeLock.Type.MaterialFaceDiffuseColor)
                    .SetLock(AttributeLock.Type.MaterialFaceDiffuseAlpha);
            }
            else
            {
                attrKey.GetMaterialMappingControl()
                    .SetFaceAlpha(color.alpha);
                attrKey.GetAttributeLockControl()
                    .SetLock(AttributeLock.Type.MaterialFaceDiffuseAlpha);
            }
            // With an override in ShadedWithEdges or Artistic mode, lines use the display colour.
            // Otherwise they use the provider's EdgeColor with the display colour's alpha, so a
            // translucent model also gets translucent edges; EdgeColor black with DisplayColor
            // alpha 100 gives black lines at alpha 100.
            if (OverrideColorRGB && (_graphicsProvider.DisplayMode == DisplayMode.ShadedWithEdges ||
                _graphicsProvider.DisplayMode == DisplayMode.Artistic))
            {
                attrKey.GetMaterialMappingControl()                    
                    .SetLineColor(color);
                attrKey.GetAttributeLockControl()
                    .SetLock(AttributeLock.Type.MaterialLineColor);
            }
            else
            {
                RGBAColor edgeColor = Color.FromArgb(DisplayColor.A, _graphicsProvider.EdgeColor).GetHPSColorRGBA();
                attrKey.GetMaterialMappingControl()                    
                    .SetLineColor(edgeColor);
                attrKey.GetAttributeLockControl()
                    .SetLock(AttributeLock.Type.MaterialLineColor);
            }
            // The back-face colour is set together with left-handed polygons, since handedness
            // decides which side of a face counts as the back. When the flag is off, both stay
            // unset from the clear above.
            if (UseBackFaceColor)
            {
                attrKey.GetMaterialMappingControl()
                    .SetBackFaceColor(this.BackFaceColor.GetHPSColorRGBA());
                attrKey.GetAttributeLockControl()
                    .SetLock(AttributeLock.Type.MaterialBackFaceDiffuseColor);
                attrKey.GetDrawingAttributeControl()                    
                    .SetPolygonHandedness(Drawing.Handedness.Left);
            }
            // The Local cutting level limits these cutting sections to this segment's subtree.
            segKey.GetCuttingSectionAttributeControl()                
                .SetCuttingLevel(CuttingSection.CuttingLevel.Local);
            if (ClippingPlanes != null)
            {
                foreach (GARSALIA.Geometry.Plane plane in ClippingPlanes)
                {
                    // Each plane becomes its own cutting section. The axis is reversed before
                    // conversion, so the HOOPS plane normal points opposite to the plane's axis,
                    // which flips the side that is cut away.
                    HPS.Point hPSPoint = plane.GetOrigin().GetHPSPoint();
                    NUnitVector axis = plane.GetAxis();
                    axis.Reverse();
                    Vector hPSVector = axis.GetHPSVector();
                    HPS.Plane[] thePlanes = new HPS.Plane[1]
                    {
                    new HPS.Plane(hPSPoint, hPSVector)
                    };
                    CuttingSectionKit planeKit = new CuttingSectionKit();
                    planeKit.SetPlanes(thePlanes);
                    segKey.InsertCuttingSection(planeKit);
                }
            }

            // PMI is moved only when ShowPMI differs from the last applied value. The applied
            // value starts true, matching ShowPMI's default, so nothing moves until ShowPMI is set
            // to false.
            if (_showPMIAppliedValue != ShowPMI)
            {
                _showPMIAppliedValue = ShowPMI;
                UpdatePMIVisibility();
            }            

            // The canvas view's visibility settings are copied onto SegKey. The attribute
            // subsegment's own settings and locks from above still apply beneath it.
            _graphicsProvider.ViewKey.ShowVisibility(out VisibilityKit visibilityKit);
            SegKey.SetVisibility(visibilityKit);

            // The named PMI text colour style is pushed onto the segment of the first key of each
            // PMI component. Failures are logged rather than thrown, so the attribute update above
            // is not undone.
            try
            {
                HPS.Exchange.CADModel? exchangeModel = CADModel?.CADModelImpl as HPS.Exchange.CADModel;
                if (exchangeModel != null && exchangeModel.Type() != HPS.Type.None)
                {
                    foreach(Component component in exchangeModel.GetAllSubcomponents(Component.ComponentType.ExchangePMIMask))
                    {
                        if(component != null && component.Type() != HPS.Type.None)
                        {
                            HPS.Key[]? keys = component.GetKeys();
                            if (keys.HasElements())
                            {
                                Key key = keys.First();
                                if (key != null && key.Type() != HPS.Type.None)
                                {
                                    var sk = new SegmentKey(key);
                                    var styleSeg = sk.GetStyleControl();
                                    styleSeg?.PushNamed(_graphicsProvider.PMITextColorStyleName);
                                }
                            }                            
                        }
                    }
                }
            }
            catch(Exception e)
            {
                logger.Error($"exception thrown while tring to set PMI color for CAD model, {e.Message}", e);
            }
        }

        /// <summary>
        /// This holds a value only so that we can detect if the settings of this object change
        /// if we detect a change then we modify the PMI showing/not showing. This saves us having
        /// to modify PMI settings every frame.
        /// </summary>
        private bool _showPMIAppliedValue = true;

        /// <summary>
        /// This can be turned on/off to alter visibility of PMI in the scene
        /// </summary>
        public bool ShowPMI { get; set; } = true;

        /// <summary>
        /// Setup correct HOKs for CAD
        /// </summary>
        /// <param name="highlight"></param>
        /// <param name="select"></param>
        /// <param name="highlect"></param>
        protected override void UpdateHOKs(ref HPS.HighlightOptionsKit highlight, ref HPS.HighlightOptionsKit select, ref HPS.HighlightOptionsKit highlect)
        {
            // CAD models use the provider's CAD-specific highlight, select and highlect options.
            highlight = _graphicsProvider.HighlightCADHOK;
            select = _graphicsProvider.SelectCADHOK;
            highlect = _graphicsProvider.HighlectCADHOK;
        }

        /// <summary>
        /// Create CAD/PMI and add to segment
        /// </summary>
        protected override void PushToScene()
        {
            // isNew is read before GetSegment assigns SegKey. The first push builds the scene
            // content, and later pushes only refresh attributes.
            bool isNew = SegKey == null;

            _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey segKey);
            SegKey = segKey;
            // For a model that is not an Exchange model, SegKey is set but nothing is imported,
            // and UpdateSegmentAttributes stays inert because _attrKey is null.
            HPS.Exchange.CADModel? hpsCADModel = CADModel!.CADModelImpl as HPS.Exchange.CADModel;
            if (hpsCADModel == null)
                return;
            hpsCADModel.CheckHPSObject();
            if (!isNew)
            {
                UpdateSegmentAttributes();
                return;
            }
            _importedView = hpsCADModel.ActivateDefaultCapture()!.CheckHPSObject();
            var ret = _importedView.GetSegmentKey()!.CheckHPSObject().GetStyleControl()!.CheckHPSObject();

            // For a segment style, the conditions come from its source segment. For a named style,
            // they come from the definition in the view segment's top portfolio. All of them are
            // set on SegKey, where the model is drawn.
            List<string> conditions = new List<string>();
            if(ret.Show(out StyleKey[]? styles))
            {
                foreach (StyleKey styleSrcKey in styles!)
                {
                    string[]? styleConditions = null;
                    if (styleSrcKey.ShowSource(out Style.Type type, out SegmentKey sourceSegment, out string styleName))
                    {
                        if (type == Style.Type.Segment)
                        {
                            sourceSegment.ShowConditions(out styleConditions);
                        }
                        else
                        {
                            if (_importedView.GetSegmentKey()!.GetPortfolioControl()!.ShowTop(out PortfolioKey style) && style.ShowNamedStyleDefinition(styleName, out NamedStyleDefinition definition))
                            {
                                definition.GetSource()!.ShowConditions(out styleConditions);
                            }
                        }
                    }
                    if (styleConditions != null)
                    {
                        foreach (string item in styleConditions)
                        {
                            conditions.Add(item);
                        }
                    }
                }
            }

            // The list is copied to an array in order, and duplicate conditions are kept.
            string[] conds = new string[conditions.Count()];
            for (int i = 0; i < conditions.Count(); i++)
            {
                conds[i] = conditions[i];
            }
            SegKey.SetConditions(conds);

            // The model segment is included under this subsegment, so its colour and visibility
            // overrides and locks sit above the model's geometry.
            _attrKey = SegKey.Subsegment(@"custom attrs").CheckHPSObject();
            SegmentKey segmentKey = _importedView.GetAttachedModel().GetSegmentKey().CheckHPSObject();
            _importedModelInclude = _attrKey.IncludeSegment(segmentKey).CheckHPSObject();
            // The search for shell keys is exhaustive and covers subsegments and includes.
            SearchOptionsKit options = new SearchOptionsKit();
            Search.Type[] types = new Search.Type[1] { Search.Type.Shell };
            options.SetCriteria(types);
            options.SetBehavior(Search.Behavior.Exhaustive);
            options.SetSearchSpace(Search.Space.SubsegmentsAndIncludes);
            segmentKey.Find(options, out SearchResults results);
            if (results != null && results.GetCount() > 0)
            {
                SearchResultsIterator iterator = results.GetIterator();
                while (iterator.IsValid())
                {
                    Key key = iterator.GetItem();
                    if (key.Type() == HPS.Type.ShellKey)
                    {
                        ShellKey shellKey = new ShellKey(key);

                        // A shell with, say, 12 points and 0 faces is deleted. A shell with faces,
                        // or with no points, is kept.
                        ulong pointCount = shellKey.GetPointCount();
                        ulong faceCount = shellKey.GetFaceCount();
                        if (pointCount > 0 && faceCount == 0)
                        {
                            shellKey.DeleteSafe();
                            if (shellKey is not null)
                                shellKey.Dispose();
                        }                        
                    }
                    iterator.Next();
                }
            }

            // The model segment's matrix is replaced with a default NTransform and then scaled
            // uniformly by the factor from CAD units to the provider's units profile. A factor of
            // 0.001 shrinks every coordinate a thousandfold.
            float[] asColMajorArray = new NTransform().GetAsColMajorArray().Select<double, float>(x => (float)x).ToArray();
            segmentKey.GetModellingMatrixControl()
                .SetElements(asColMajorArray);

            double scale = CADModel.GetScaleFromCADToUnitsProfile(_graphicsProvider.GraphicsUnitsProfile);
            segmentKey.GetModellingMatrixControl()
                .Scale((float)scale, (float)scale, (float)scale);
            // This runs only now, because _attrKey has just been created and the method returns
            // early without it.
            UpdateSegmentAttributes();
            // At clipping planes, cut faces are hidden and cut edges are shown.
            segmentKey.GetVisibilityControl()
                .SetCutFaces(false)
                .SetCutEdges(true);

            // SegKey is registered as a live key. InnerRemove unregisters it when cleanup is
            // requested.
            AddLiveKey(SegKey);
            // All PMI is shown on the canvas, and the model segment is marked static so HOOPS can
            // prepare attribute and spatial data for it.
            hpsCADModel.ShowAllPMI(_graphicsProvider.Canvas, 0uL);
            segmentKey.GetPerformanceControl()
                .SetStaticModel(Performance.StaticModel.AttributeSpatial);
        }

        /// <summary>
        /// Only unregistering the live key depends on doCleanup. The include, the view, the
        /// attribute segment and the hidden-PMI segment are deleted in either case. All PMI state
        /// is reset, and the applied value returns to true so a later push starts from ShowPMI's
        /// default.
        /// </summary>
        internal override void InnerRemove(bool doCleanup)
        {
            if (doCleanup && SegKey != null)
                RemoveLiveKey(SegKey);

            base.InnerRemove(doCleanup);
            if (_importedModelInclude != null && _importedModelInclude.Type() != HPS.Type.None)
            {
                _importedModelInclude.DeleteSafe();
                _importedModelInclude?.Dispose();
            }
            _importedModelInclude = null;

            if (_importedView != null && _importedView.Type() != HPS.Type.None)
            {
                _importedView.DeleteSafe();
                _importedView?.Dispose();
            }
            _importedView = null;

            if (_attrKey != null && _attrKey.Type() != HPS.Type.None)
            {
                _attrKey.DeleteSafe();
                _attrKey?.Dispose();
            }
            _attrKey = null;

            // This root segment holds the PMI keys moved there to hide them, and they are deleted
            // with it.
            if (_hiddenPMISeg != null)
            {
                _hiddenPMISeg.DeleteSafe();
                _hiddenPMISeg?.Dispose();
                _hiddenPMISeg = null;
            }
            _hiddenPMI = null;
            _hiddenPMIOrigSegs = null;
            _showPMIAppliedValue = true;
        }

        /// <summary>
        /// Temporary segment we use to move PMI in if we're hiding it
        /// </summary>
        private SegmentKey? _hiddenPMISeg;

        /// <summary>
        /// list of PMI that are being hidden in the hidden PMI segment
        /// </summary>
        private List<Key>? _hiddenPMI;

        /// <summary>
        /// So we can put PMI back into the correct segments
        /// this table will store the original source segment keyexed by the 
        /// Instance ID an array could be used for faster look up.
        /// </summary>
        private Dictionary<nint, SegmentKey>? _hiddenPMIOrigSegs;

        /// <summary>
        /// Updates the PMI visibility settings by moving it to another segment if needed so it won't show up.
        /// </summary>
        private void UpdatePMIVisibility()
        {
            // _importedView must be set by the first PushToScene. The same attached-model segment
            // is searched here to hide PMI.
            SegmentKey segKey = _importedView!.GetAttachedModel().GetSegmentKey();
            HPS_CADModel? hpsCADModel = CADModel!.CADModelImpl as HPS_CADModel;
            if (hpsCADModel == null)
                return;
            if (ShowPMI)
            {
                //Move PMI back into the correct user segment
                foreach(var key in _hiddenPMI!)
                {
                    if(_hiddenPMIOrigSegs!.TryGetValue(key.GetInstanceIDSafe(), out SegmentKey theSeg))
                    {
                        key.MoveTo(theSeg);
                    }
                }

                // The hidden root segment is deleted together with anything left in it, and the
                // collections are dropped.
                _hiddenPMISeg!.DeleteSafe();
                _hiddenPMISeg?.Dispose();
                _hiddenPMISeg = null;
                _hiddenPMI = null;
                _hiddenPMIOrigSegs = null;
            }
            else
            {
                // Create a root array (and segment).
                _hiddenPMISeg = HPS.Database.CreateRootSegment();

                // Create a subsegment.
                SegmentKey toBeHiddenPMISeg = _hiddenPMISeg.Subsegment(ID + @" hidden PMI");

                _hiddenPMI = new List<Key>();
                _hiddenPMIOrigSegs = new Dictionary<nint, SegmentKey>();

                Dictionary<Component.ComponentType, int> dict = new Dictionary<Component.ComponentType, int>();
                Dictionary<Component.ComponentType, int> dictOther = new Dictionary<Component.ComponentType, int>();
                int numKeysNotFound = 0;
                int numComponentsNotFound = 0;

                SearchOptionsKit sk = new SearchOptionsKit();
                sk.SetCriteria(Search.Type.Geometry);
                sk.SetSearchSpace(Search.Space.SubsegmentsAndIncludes);
                segKey.Find(sk, out SearchResults? results);

                // When no geometry is found, the empty root segment and collections remain, and a
                // later show pass clears them.
                if(results == null || results.GetCount() == 0)
                {
                    return;
                }

                SearchResultsIterator iterator = results.GetIterator();
                while (iterator.IsValid())
                {
                    Key key = iterator.GetItem();
                    // The iterator advances first, so each continue below still moves on to the
                    // next key.
                    iterator.Next();

                    if(key == null || key.Type() == HPS.Type.None)
                    {
                        numKeysNotFound++;
                        continue;
                    }

                    var component = hpsCADModel.GetComponentFromKey(key);
                    if (component == null || component.Type() == HPS.Type.None)
                    {
                        numComponentsNotFound++;
                        continue;
                    }

                    var type = component?.GetComponentType() ?? Component.ComponentType.None;
                    // A component counts as PMI only if its type has every bit of ExchangePMIMask
                    // set. A type missing any of those bits is tallied in dictOther and left in
                    // place.
                    if (((int)type & (int)Component.ComponentType.ExchangePMIMask) != (int)Component.ComponentType.ExchangePMIMask)
                    {
                        if (!dictOther.TryGetValue(type, out int val))
                        {
                            val = 0;
                        }

                        val++;
                        dictOther[type] = val;
                    }
                    else
                    {
                        if (!dict.TryGetValue(type, out int val))
                        {
                            val = 0;
                        }

                        val++;
                        dict[type] = val;
                        _hiddenPMI.Add(key);
                        // The parent segment is recorded before the move, keyed by instance ID, so
                        // the show branch can return the key there.
                        _hiddenPMIOrigSegs[key.GetInstanceIDSafe()] = key.Up();
                        key.MoveTo(toBeHiddenPMISeg);
                    }
                }

            }
        }

    }
}
