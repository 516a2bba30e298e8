using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Helpers
{
    #region Cad Updates
    /// <summary>
    /// Helper class to update the CAD model in graphics windows with target locations and mouse-over points
    /// Asynchronously maintains a graphics queue for updates to the Cad
    /// </summary>
    public class CadHelper : GarsaliaLightVmBase, ICadHelper
    {
        #region Local data and constructor
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CadHelper");

        GarsaliaThreadSafeDictionary<SelectedObCADModelInfo, LocationOnCADMarker> tempPoints = new GarsaliaThreadSafeDictionary<SelectedObCADModelInfo, LocationOnCADMarker>();
        CADModelEntityWrapper currHighlight;
        /// <summary>
        /// Mouse-over updates and clears are latest-only types, so a burst of mouse moves collapses
        /// to the newest one instead of redrawing every intermediate position.
        /// </summary>
        private CadHelperQueue _graphicsQueue = new CadHelperQueue("CadHelper", new List<Type>() { typeof(CadMouseOverUpdate), typeof(CadMouseOverClear) });
        private readonly CadHelperQueueProcessor _processor;
        private IFacade _facade;
        private IDisposable _token;

        /// <summary>
        /// A queue of updates to the Cad through the graphics panes
        /// </summary>
        class CadHelperQueue : GarsaliaQueueEx
        {
            public CadHelperQueue(string name, List<Type> latestOnlyTypes)
                : base(name)
            {
                this.LatestOnlyTypes = latestOnlyTypes;
            }
        }

        /// <summary>
        /// A queue processor to kick the queue up on the CAD
        /// </summary>
        class CadHelperQueueProcessor : GarsaliaQueueProcessor
        {
            GarsaliaQueueEx _graphicQ;
            private IFacade _facade;

            /// <summary>
            /// Owned by the queue thread; Cleanup reads it from the caller's thread to undraw it,
            /// so it may lag a pending update or clear still in the queue.
            /// </summary>
            internal LocationOnCADMarker mouseOverMarker;

            public CadHelperQueueProcessor(GarsaliaQueueEx graphicQ, IFacade facade) : base(graphicQ)
            {
                _facade = facade;
                _graphicQ = graphicQ;
                this.StartProcessor(ThreadPriority.Normal, true);
            }

            public override async Task OnProcessData(List<object> data)
            {
                foreach(var item in data)
                {
                    // Stops mid-batch once disposed or shielded; the remaining items in this batch
                    // are dropped, not retried.
                    if(this._disposed || QueueShieldActive)
                    {
                        break;
                    }

                    if(item is CadMouseOverUpdate update)
                    {
                        var loc = update.cadMarker;
                        var graphicsPaneManager = _facade.GraphicsPaneMgr;
                        // The first update adopts the caller's marker object; later updates copy
                        // point and normal into it so the panes keep redrawing one object rather
                        // than adding a new one per move.
                        if(mouseOverMarker == null)
                        {
                            this.mouseOverMarker = loc;
                        }
                        else
                        {
                            this.mouseOverMarker.Pt = loc.Pt;
                            this.mouseOverMarker.Normal = loc.Normal;
                        }
                        // Priority 999 is the same value every call in this class uses for marker
                        // and highlight redraws.
                        graphicsPaneManager?.UpdateGraphicsForObjects(new[] { this.mouseOverMarker }, 999); 

                    }
                    else if(item is CadMouseOverClear clear && (this?.mouseOverMarker != null))
                    {
                        var graphicsPaneManager = _facade.GraphicsPaneMgr;
                        graphicsPaneManager?.RemoveGraphicsForObjects(new[] { this.mouseOverMarker }); //remove the old entity

                        this.mouseOverMarker = null;
                    }                   
                }
            }
        }
        /// <summary>
        /// An update of the point on the cad where the mouse currently is hovering
        /// </summary>
        class CadMouseOverUpdate
        {
            public LocationOnCADMarker cadMarker;
        }

        class CadMouseOverClear
        { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="facade"></param>
        public CadHelper(IFacade facade)
            : base()
        {
            _facade = facade;
            this._processor = new CadHelperQueueProcessor(_graphicsQueue, facade);
            // Unit tests skip the facade-death subscription, so _token stays null there and
            // OnDispose tolerates that.
            if(!Globals.InUnitTest)
            {
                _token = Notifier.RegisterAppEvent(AppProjectEvent.FacadeWillDie, this.OnFacadeWillDieEvent);
            }
           
        }

        /// <summary>
        /// An event that notifies that facade is about to die. If it is this facade, we will stop our queue's thread.
        /// </summary>
        /// <param name="param"></param>
        public async Task OnFacadeWillDieEvent(object param)
        {
            // Only the facade this helper was built with pauses the queue thread; other facades
            // dying are ignored.
            if(param == _facade)
            {
                this._processor.PauseThread(false);
            }
        }

        #endregion

        #region Geometry Extraction


        /// <summary>
        /// Geometry from cad
        /// </summary>
        /// <param name="selCADInfo"></param>
        /// <returns></returns>
        CADGeometryExtractResults ExtractGeometryFromCad(SelectedObCADModelInfo selCADInfo)
        {
            if(selCADInfo == null)
            {
                return null;
            }

            // A selection without an owning model yields null rather than throwing.
            var selCadModel = selCADInfo?.SubEntity?.Entity?.Owner;
            var building = this._facade.Building;
            if(selCadModel == null)
            {
                return null;
            }

            return selCadModel.ExtractGeometryFromCAD(building.Converter.BuildingUnits,
                                           selCADInfo.SelectedPointOnModel, selCADInfo.SubEntity.Entity.EntityPath, true);


        }
     

        /// <summary>
        /// Create a new physical toy from cad
        /// </summary>
        /// <param name="cadSelection"></param>
        /// <param name="extractionMode"></param>
        /// <returns></returns>
        public PhysicalToy CreatePhysicalToyFromCadExtraction(ICadComponentSelection cadSelection, CadExtractionMode extractionMode)
        {
            PhysicalToy newFaceToy = null;


            // Modes not listed here leave the result null.
            switch(extractionMode)
            {
                case CadExtractionMode.CadSurfacePoints:
                case CadExtractionMode.Vertex:

                    newFaceToy = new PointToy
                    {
                        Point = cadSelection.ComponentInfo.SelectedPointOnModel,
                        Normal = cadSelection.ComponentInfo.SelectedNormalOnModel,
                        Name = Strings.Extracted_Point
                    };

                    break;
                case CadExtractionMode.CadEdgePoints:

                    // An edge pick with no edge point produces no toy, so callers must handle
                    // null.
                    if (cadSelection.ComponentInfo.EdgePoint != null)
                    {
                        newFaceToy = new PointToy
                        {
                            Point = cadSelection.ComponentInfo.EdgePoint.EdgePoint,
                            Normal = cadSelection.ComponentInfo.EdgePoint.EdgeNormal,
                            Name = Strings.Extracted_Point
                        };


                    }


                    break;
                case CadExtractionMode.CadSurface:
                case CadExtractionMode.CadGeneralSurface:

                    var geometryExtractionResults = ExtractGeometryFromCad(cadSelection.ComponentInfo);
                    // CadGeneralSurface always yields a raw mesh feature; CadSurface falls back to the
                    // mesh only when no fitted geometry was found. The extraction result is used
                    // without a null check, so the selection must have an owning model.
                    if (extractionMode == CadExtractionMode.CadGeneralSurface || (geometryExtractionResults.GotGeometry == false))
                    {
                        newFaceToy = new CADFeatureToy
                        {
                            ElementPaths = new List<CADElementPath> { new CADElementPath { Path = cadSelection.ComponentInfo.SubEntity.Entity.EntityPath } },
                            Mesh = geometryExtractionResults.FaceMesh,
                        };
                    }
                    else
                    {
                        newFaceToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase(geometryExtractionResults.SelectionGeometry);
                    }
                    break;

            }
            // Every toy made here is flagged as CAD-extracted, and planes are recentred within
            // their bounding points before being returned.
            if (newFaceToy != null)
            {
                newFaceToy.WasExtractedFromCad = true;
                if (newFaceToy is PlaneToy planeToy)
                {
                    planeToy.BoundedPlaneGeom.CenterPlaneWithinBoundingPoints();
                }
            }



            return newFaceToy;

        }
        #endregion

        #region CAD Highlighting
        /// <summary>
        /// Modify the CAD features (delete, invert)
        /// </summary>
        /// <param name="results"></param>
        /// <param name="optype"></param>
        public async void ModifyFaces(List<SelectedObCADModelInfo> results, CadFaceOperation optype)
        {
            // Groups picked faces by owning model so each model is modified once with all its face
            // paths; the HashSet drops duplicate paths picked twice.
            Dictionary<CADModelPack, HashSet<string>> packs = new Dictionary<CADModelPack, HashSet<string>>();

            foreach(var info in results)
            {
                var selCadModel = info.SubEntity.Entity.Owner;
                var existingPack = packs.Keys.FirstOrDefault(k => k.theModel == selCadModel);
                if(existingPack == null)
                {
                    existingPack = new CADModelPack() { theModel = selCadModel };
                    packs.Add(existingPack, new HashSet<string>());
                }
                // The toy comes from the first selection of that model that exposes one and is the
                // one redrawn and notified afterwards.
                existingPack.theToy = existingPack.theToy ?? (info?.Ob as IExposeToy)?.GetToy();
                packs[existingPack].Add(info.SubEntity.Entity.EntityPath);


            }
            foreach(var pack in packs.Keys)
            {
                // A model whose selection exposes no toy is left as it is: it could not be redrawn
                // nor notified, and the edit commands take no undo snapshot of it.
                if(packs[pack].Count == 0 || pack.theToy == null)
                {
                    continue;
                }

                // Operators are switched off and the graphics queue drained before the model
                // changes, so panes don't act on geometry mid-edit; they are switched back on only
                // after the building change queue catches up.
                this._facade.GraphicsPaneMgr?.GetPanes().ToList().ForEach(p => p.EnableOperators = false);
                this._facade.GraphicsPaneMgr?.WaitForQueueToCatchUp();
                if(optype == CadFaceOperation.Remove)
                {
                    pack.theModel.DeleteFacesFromModel(packs[pack].ToList(), new CancellationTokenSource());

                }
                else
                {
                    pack.theModel.ReverseFaceNormals(packs[pack].ToList(), new CancellationTokenSource());

                }
                // The old graphics are replaced before the toy is told it changed, so dependents
                // rebuild from the modified model.
                this._facade.GraphicsPaneMgr?.RemoveAndUpdateGraphicsForObjects(new[] { pack.theToy.GetViewModel(null) });
                this._facade.GraphicsPaneMgr?.WaitForQueueToCatchUp();
                pack.theToy.OnThingChangedAutoCancel();
               await this._facade.WaitForBuildingChangeQueueToCatchUp();
                this._facade.GraphicsPaneMgr?.GetPanes().ToList().ForEach(p => p.EnableOperators = true);
                this._facade.GraphicsPaneMgr?.WaitForQueueToCatchUp();
            }

            // One dirt sweep after all models, not one per model.
            this._facade.RequestDirtSweep();

        }

        /// <summary>
        /// CAD Object displaying for highlighted item, currently "down selection" (model has multiple options of what it could be)
        /// </summary>
        /// <param name="selCADInfo"></param>
        public void HighlightCad(SelectedObCADModelInfo selCADInfo)
        {
            if (selCADInfo != null)
            {
            

                // Re-highlights when the picked entity changes or the current one was
                // unhighlighted elsewhere; otherwise nothing is redrawn.
                if (selCADInfo.SubEntity != currHighlight || currHighlight?.Highlighted == false)
                {
                    // remove previously selected marker if there is one.
                    if (currHighlight != null)
                    {
                        currHighlight.Highlighted = false;
                        this._facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(currHighlight.Yield(), 999);
                    }

                    // Instruments are never highlighted; the previous highlight has still been
                    // cleared, but currHighlight keeps pointing at it with Highlighted false.
                    if (selCADInfo.Ob is IExposeToy && (selCADInfo.Ob as IExposeToy).GetToy() is Instrument)
                    {
                        return;
                    }

                    // Add new highlight
                    currHighlight = selCADInfo.SubEntity;
                    currHighlight.Highlighted = true;
                    this._facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(currHighlight.Yield(), 999);
                }

            }
        }
        /// <summary>
        /// Clear the CAD Object highlighted item
        /// </summary>
        public void ClearHighlight()
        {
            if (currHighlight != null)
            {
                currHighlight.Highlighted = false;
                this._facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(currHighlight.Yield(), 999);
                currHighlight = null;
            }
        }

        #endregion

        #region CAD Temporary Targets

        /// <summary>
        /// Add a temporary location in the CAD
        /// </summary>
        /// <param name="theLoc"></param>
        /// <returns></returns>
        public bool AddTargetToCad(LocationOnCADMarker theLoc)
        {

            // Keyed by the component info, so a second marker at the same selection is refused and
            // not drawn.
            if (theLoc != null &&  tempPoints.SafeAdd(theLoc.CadInfo.ComponentInfo, theLoc))
            {
                this._facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(theLoc.Yield(), 999);
                return true;
            }
            return false;


        }

        /// <summary>
        /// Does the temp target currently exist?
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool ContainsTarget(SelectedObCADModelInfo target)
        {
            return this.tempPoints.ContainsKey(target);
        }

        /// <summary>
        /// Remove a temp location from the cad
        /// </summary>
        /// <param name="selCADInfo"></param>
        public void RemoveTarget(SelectedObCADModelInfo selCADInfo)
        {

            if (selCADInfo != null)
            {
                if (!tempPoints.ContainsKey(selCADInfo))
                {
                    return;
                }


                // The marker must be undrawn before its entry is removed, since the dictionary
                // holds the only reference used for removal.
                var locAtPoint = tempPoints[selCADInfo];
                this._facade.GraphicsPaneMgr?.RemoveGraphicsForObjects(locAtPoint.Yield());
                tempPoints.Remove(selCADInfo);
            }
        }



        #endregion

        #region Mouse Over
        /// <summary>
        /// update the mouse over target in the queue
        /// </summary>
        /// <param name="marker"></param>
        public void UpdateMouseOverTarget(LocationOnCADMarker marker)
        {
            // Drawing happens on the queue thread; this only enqueues and returns at once.
            var updateObject = new CadMouseOverUpdate { cadMarker = marker };
            _graphicsQueue.Enqueue(updateObject);
        }


        /// <summary>
        /// Clear the mouse over target in the queue
        /// </summary>
        public void ClearMouseOverTarget()
        {
            var updateObject = new CadMouseOverClear();
            _graphicsQueue.Enqueue(updateObject);
        }
        #endregion

        #region CAD Markers / Misc
        /// <summary>
        /// Generate CAD Mouse Markers
        /// </summary>
        /// <param name="cadSelection"></param>
        /// <param name="extractionMode"></param>
        /// <returns></returns>
        public LocationOnCADMarker GenerateCadMarker(ICadComponentSelection cadSelection, CadExtractionMode extractionMode = CadExtractionMode.CadSurfacePoints, CadLocationType markerType = CadLocationType.Point)
        {
            LocationOnCADMarker loc = new LocationOnCADMarker();

            loc.CadInfo = cadSelection;
            loc.Type = markerType;

            switch(extractionMode)
            {
                case CadExtractionMode.CadSurfacePoints:
                    loc.Pt = new NVector(cadSelection.ComponentInfo.SelectedPointOnModel);
                    loc.Normal = null;
                    if(cadSelection.ComponentInfo.SelectedNormalOnModel != null)
                    {
                        loc.Normal = new NUnitVector(cadSelection.ComponentInfo.SelectedNormalOnModel);
                    }
                    // extracting a face that didn't have a normal at that location (happens sometimes)
                    // in this case fall back to a default normal
                    if(loc.Normal == null)
                    {
                        // Defaults to +Z, the same normal Vertex mode always uses.
                        loc.Normal = new NUnitVector(0.0, 0.0, 1.0);
                    }
                    break;
                case CadExtractionMode.CadEdgePoints:
                    if(cadSelection.ComponentInfo.EdgePoint == null)
                    {
                        // An edge pick without an edge point gives no marker at all, unlike CadSurfacePoints
                        // mode, which falls back.
                        return null;
                    }
                    loc.Pt = cadSelection.ComponentInfo.EdgePoint.EdgePoint;
                    loc.Normal = cadSelection.ComponentInfo.EdgePoint.EdgeNormal;
                    break;
                case CadExtractionMode.Vertex:
                    loc.Pt = new NVector(cadSelection.ComponentInfo.SelectedPointOnModel);
                    loc.Normal = new NUnitVector(0.0, 0.0, 1.0);
                    break;

            }


            return loc;
        }



        /// <summary>
        /// Clean up
        /// </summary>
        public void Cleanup()
        {
            List<object> objToUndraw = new List<object>();
            List<object> markersToUndraw = new List<object>();
            // Temp markers and the mouse-over marker are removed from the panes; the highlighted
            // entity belongs to the model, so it is only redrawn unhighlighted.
            markersToUndraw.AddRange(tempPoints.Values);
            if(_processor.mouseOverMarker != null)
            {
                markersToUndraw.Add(_processor.mouseOverMarker);
            }
            if(currHighlight != null)
            {
                currHighlight.Highlighted = false;
                objToUndraw.Add(currHighlight);
            }

            this._facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(objToUndraw, 999);
            this._facade.GraphicsPaneMgr?.RemoveGraphicsForObjects(markersToUndraw);

            tempPoints.Clear();
            currHighlight = null;
        }


        /// <summary>
        /// Dispose
        /// </summary>
        protected override void OnDispose()
        {
            _token?.Dispose();
            this._processor?.Dispose();
            base.OnDispose();
        }


        /// <summary>
        /// Groups the faces to modify by their CAD model.
        /// </summary>
        class CADModelPack
        {
            public CADModel theModel;
            public Toy theToy;
        }
        #endregion
    }
    #endregion

    #region Cad Import
    [System.Composition.Export()]
    public class CadImportListener : GarsaliaLightVmBase, ICADImportListener, IUpdateProgress
    {

        public CadImportListener():base()
        {
            this.CompletedEvent = new ManualResetEvent(false);
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }
        private bool _keepRunning;
        private CancellationToken _cancelToken;
        public CancellationToken CancelToken
        {
            get => _cancelToken;
            set
            {
                _cancelToken = value;

                // Waits on the token on a pool thread, then ends the run and signals
                // CompletedEvent; passing the token to Task.Run means an already-cancelled token
                // never starts the wait.
                Task.Run(() =>
                {
                    this._cancelToken.WaitHandle.WaitOne();
                    this.KeepRunning = false;
                }, value);

            }
        }

        private int _completed;
        public int Completed
        {
            get => _completed;
            set
            {
                // Skips equal values so repeated progress reports raise no change notification.
                if(value == _completed)
                {
                    return;
                }
                _completed = value;
                RaisePropertyChanged(nameof(Completed));
            }
        }

        public bool KeepRunning 
        { 
            get =>  _keepRunning;
            set
            {
                _keepRunning = value;
                // Setting false always signals CompletedEvent, whether from cancellation or a
                // normal finish; it is never reset here.
                if(value == false)
                {
                    this.CompletedEvent.Set();
                }
            }
            
        }

        public ManualResetEvent CompletedEvent { get; set; }     
        public void PercentComplete(uint per)
        {
            // Values above int.MaxValue would wrap negative, but percentages stay within 0 to 100.
            this.Completed = (int)per;
        }

        public void UpdateProgress(ulong count, ulong total)
        {

        }
    }
    #endregion

}
