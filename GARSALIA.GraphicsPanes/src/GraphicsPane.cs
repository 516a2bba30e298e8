using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Graphics;
using GARSALIA.Geometry;
using GARSALIA.Logging;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace GARSALIA.GraphicsPanes
{
	//
	//  This is a Graphic Pane class which represents a single pane of graphics.  
	//  This gfx pane sets up the schematic provided translator so users can add "program" geometric objects to this gfx pane.
	//  This is the primary mechanism for programmatically adding geometric object to the graphics system.
	//

	//
	//  This class is the "human interface" side of graphics translation (here the human is a software developer,
	//  and the object we have on the other side of this interface of this class is a software class that we are treating
	//  as something that another software engineer is going to be using to get stuff done). So this class
	//  establishes a queue based interrupt (requests) communication pathway between the human interface and
	//  the machine interface classes. 
	//
	//  GraphicsPane - where requests are created from software engineer generated method calls and sent to 
	//  GraphicsPaneQueueProcessor for processing.
	//
	//  GraphicsPaneQueueProcessor - which is the default Q-processor that processes all the qd-up requests
	//  periodically running on its own thread. The users of this class can override GraphicsPaneQueueProcessor
    //  to provide an alternative processor mechanism.
	//
	//  Sitting between the GraphicsPane and the GraphicsPaneQueueProcessor is a shared concurrent Q - GarsaliaQueue.
	//  GraphicsPane classes create requests which are queued in this to-be-processed Q object, and GraphicsPaneQueueProcessor
	//  preiodically removes the requests from this shared Q for processing (which then updates the graphics provider.
	//
	//  In our architecture Graphics Pane classes are for transferring geometric entities to and from a schematic
	//  (user/programmer readable) form into a provider-specific format that requires the implementation
	//  to know all about the underlying graphics provider's implementation. Or for example it converts a
	//  schematic 3d point into a point that is easily consumable by an OpenGL engine.
	//
	//  For a specific implementation instance of a graphics pane, there is only one translator class -
	//  the object graph for translators looks like this:
	//
	//  class XxxGraphicsPane
	//   ISchematicGraphicsTranslatorSet - instance
	//     - XxxTranslator<Schematic Geom>RequestsProcessor
	//     - XxxTranslator<Schematic Geom>StateMgr
	//         
	//  There are no class inheritance relationships of note here - appropriate interface
	//  relationships are used to avoid overly complex (and not altogether useful) inheritance relationships.
	//

	//
	//  This class has about the maximum number of duties that I'm comfortable with - but it is what it is in terms of
	//  its primary purpose, which is to act as a Q interface between the app and the graphics provider object.
	//
	internal class GraphicsPane : IGraphicsPane, IGraphicsPaneBase, IGraphicsContainer
	{
		/// <summary>
		/// This counter is shared across all panes. It is only incremented under _nextPaneIdxLock,
		/// so every pane gets a distinct index used in log and queue names.
		/// </summary>
		private static int _nextPaneIdx = 0;
		private static object _nextPaneIdxLock = new object();
		/// <summary>
		/// A single static lock serializes batch processing across all panes. It is also handed to
		/// every provider.
		/// </summary>
		private static object _requestProcessingLock = new object();

		private readonly object _attachPoint = null;
		private readonly int _paneIdx = -1;

		//
		//  when a filter is active, only user gfx objects in the _filteredObjects set will have their callbacks called 
		//  (for/from the gfx translators). System gfx objects will always have their callbacks called.
		//
		private HashSet<object> _filteredObjects = null;

		private GarsaliaQueue _requestQueue = null;
		private GraphicsPaneQueueProcessor _requestQueueProcessor = null;

		//
		//  containing schematic-side graphics element translator.
		//
		private IGraphicsPaneContainer _graphicsPaneContainer = null;

		//
		//  the most recent camera change request from the graphics provider. When it finds a camera change request 
		//  that was generated from within the Q (after zooming to a selected geometry item for example), it applies 
		//  it like any other request.
		//  Not connected to Our FWs Q stuff.
		//
		private SetCameraStateRequest _lastCSRFromProvider = null;

		//
		//   keep track of the entities created for specific objects by the program.
		//
		private readonly Dictionary<Object, GraphicsEntitySet> _trackedGraphicsEntities = null;

		//
		//  this event is used (internally, from the request Q thread) to signal the caller of Shutdown() 
		//  that the shutdown process has completed. Last thing that happens when we shutdown the gfx provider stream.
		//
		private ManualResetEvent _shutdownCompleteEvent = null;

		//
		//  pausing gfx updates so we don't get crappy performance.
		//
		private bool _graphicalUpdatesPaused = false;

		private ILogIt logger = LogItFactory.Instance.GetLogger("GraphicsPane");

		private CameraState _lastCameraState = new CameraState();



		public GraphicsPane(bool filtered,
							IGraphicsTranslatorSet translatorSet,
							object attachPoint,
							IGraphicsPaneContainer graphicsPaneContainer,
							bool visualEffectsEnabled,
							UnitsProfile graphicsUnitsProfile,
							IGraphicsProviderFactory factory)
		{
			// The translator set is bound to this pane first, before any other field is set. The
			// translator set must not be shared between panes, because the last pane constructed
			// would own it.
			translatorSet.Pane = this;

			lock (_nextPaneIdxLock)
			{
				_paneIdx = _nextPaneIdx++;
			}

			_attachPoint = attachPoint;

			// A null translatorSet, attachPoint or graphicsPaneContainer throws here, because
			// GetType is called on each.
			logger.Trace($"{_paneID}: creating pane, filtered={filtered}, translatorSet={translatorSet.GetType().Name}, attachPoint={attachPoint.GetType().Name}, graphicsPaneContainer={graphicsPaneContainer.GetType().Name}");

			if (filtered)
			{
				_filteredObjects = new HashSet<object>();
			}

			TranslatorSet = translatorSet;

			_graphicsPaneContainer = graphicsPaneContainer;
			_trackedGraphicsEntities = new Dictionary<object, GraphicsEntitySet>();

			_requestQueue = new GarsaliaQueue($"{_paneID} request queue");

			// The provider is created before GfxDirect and the queue processor. Direct requests
			// and queued processing both need a live provider.
			GraphicsProvider = factory.GetNewInstance(attachPoint, this, _requestProcessingLock);
			GraphicsProvider.Init(visualEffectsEnabled, graphicsUnitsProfile);

			TranslatorSet.GfxDirect = new GraphicsPaneDirectRequestsHandler(this, GraphicsProvider);

			// The processor is started last, once the provider, queue and translators are all in
			// place.
			_requestQueueProcessor = new GraphicsPaneQueueProcessor(_requestQueue, this);
		}


		public object AttachPoint => _attachPoint;


		private string _paneID => $"gfx pane {_paneIdx}";


		//
		//  query to determine if the request Q shield is active.
		//  Once the shield is active, we can't add new gfx to the pane.
		//
		//  Do NOT make this virtual - that will break the internals.
		//
		public bool IsRequestQueueShieldActive => _requestQueue?.ShieldActive ?? true;



		public GraphicsEntitySet GetTrackedGraphicsEntitiesForObject(object obj)
		{
			if (IsRequestQueueShieldActive)
				return null;

			if (obj == null)
				return null;

			// Asking for an untracked object creates and stores an empty set. Calling this method
			// alone therefore grows the tracking table.
			if (!_trackedGraphicsEntities.TryGetValue(obj, out var entSet))
			{
				entSet = new GraphicsEntitySet();
				_trackedGraphicsEntities[obj] = entSet;
			}

			return entSet;
		}



		public void SetTrackedEntitiesForObject(object obj, GraphicsEntitySet gfxSet)
		{
			if (IsRequestQueueShieldActive)
				return;

			_trackedGraphicsEntities[obj] = gfxSet;
		}



		public void ClearTrackedGraphicsEntitiesForObject(object obj)
		{
			if (IsRequestQueueShieldActive)
				return;

			_trackedGraphicsEntities.Remove(obj);
		}



		public void ClearTrackedGraphicsEntities()
		{
			if (IsRequestQueueShieldActive)
				return;

			_trackedGraphicsEntities.Clear();
		}



        internal IGraphicsProvider GraphicsProvider { get; private set; }

        public IGraphicsTranslatorSet TranslatorSet { get; private set; }



        public void SetObjectFilter(IEnumerable<object> obs)
		{
			if (IsRequestQueueShieldActive)
				return;

			//
			//  we do removes here directly rather than have the request code
			//  compute this stuff - the request q processing is multithreaded so
			//  we avoid having to compute this inside that thread.
			//

			var oldFilteredObjects = _filteredObjects;

			// A null or empty input produces an empty, non-null set, so nothing passes the filter
			// until objects are given again (DoesObjectPassFilter tests Contains against it).
			var newFilteredObjects = (obs.HasElements()) ? new HashSet<object>(obs) : new HashSet<object>();

			var obsNotInNewFilter = new List<object>();

			// Objects dropped from the filter get their graphics removed before the new set is
			// installed and the remaining objects are updated.
			if (oldFilteredObjects.HasElements())
			{
				foreach (var ob in oldFilteredObjects)
				{
					if (!newFilteredObjects.Contains(ob))
					{
						obsNotInNewFilter.Add(ob);
					}
				}
			}

			//
			//  seems like it is crazy to update the scene if we removed stuff and then update the scene - I dunno maybe it
			//  handles that just fine better than I expect.
			//
			if (obsNotInNewFilter.HasElements())
			{
				RemoveGraphicsForObjects(obsNotInNewFilter);
			}

			// The field is replaced with a new set rather than edited. Code already holding the
			// old set keeps a consistent snapshot.
			_filteredObjects = newFilteredObjects;

			if (!_filteredObjects.HasElements())
				return;

			//
			//  Update the visible stuff.
			//
			UpdateGraphicsForObjects(_filteredObjects, 100);
		}



		public void AddToObjectFilter(IEnumerable<object> obs)
		{
			if (IsRequestQueueShieldActive)
				return;

			//
			//  an unfiltered pane (null set) shows everything - in that case there is no point in doing anything.
			//  an empty set passes nothing, so the objects are added to it like to any other.
			//
			if (_filteredObjects != null)
			{
				foreach (var ob in obs)
				{
					_filteredObjects.Add(ob);
				}

				//
				//  Update the visible stuff.
				//
				UpdateGraphicsForObjects(_filteredObjects, 100);
			}
		}



		public void RemoveFromObjectFilter(IEnumerable<object> obs)
		{
			if (IsRequestQueueShieldActive)
				return;

			//
			//  could be the case that our filtered set is null (not filtering) or empty (nothing to remove).
			//  in that case there is no point in doing anything.
			//
			if ((_filteredObjects != null) &&
				(_filteredObjects.Count > 0))
			{
				object foundOb = null;
				var obsToDrop = new List<object>();

				foreach (var obToRemove in obs)
				{
					foreach (var curOb in _filteredObjects)
					{
						// The comparison is by reference, not by Equals.
						if (curOb == obToRemove)
						{
							foundOb = curOb;
							break;
						}
					}

					//
					//  if we found the matching object by reference compare, mark it to be dropped.
					//
					if (foundOb != null)
					{
						obsToDrop.Add(foundOb);
						foundOb = null;
					}
				}

				//
				//  in case we are sharing the same collection with users - we re-create a new collection here to avoid
				//  multithreading issues.
				//
				var newFilteredObjects = new List<object>();
				foreach (var ob in _filteredObjects)
				{
					if (!obsToDrop.Contains(ob))
						newFilteredObjects.Add(ob);
				}
				SetObjectFilter(newFilteredObjects);
			}
		}



		public HashSet<object> GetObjectFilter()
		{
			if (IsRequestQueueShieldActive)
				return null;

			//
			//  return a copy rather than the original object, so it can't be modified.
			//
			return (_filteredObjects == null) ? null : new HashSet<object>(_filteredObjects);
		}



		public bool DoesObjectPassFilter(object ob)
		{
			if (IsRequestQueueShieldActive)
				return false;

			// A null set means filtering is off and everything passes. This differs from an empty
			// set, where nothing passes.
			if (_filteredObjects == null)
				return true;

			lock (_filteredObjects)
			{
				if (_filteredObjects.Contains(ob))
				{
					return true;
				}
			}

			return false;
		}



		//
		//  In general it's useful to print this stuff out, however it makes the visual studio
		//  output window nearly unusable so being able to turn off completely would be useful.
		//
		[Conditional("LOG_OPERATIONS")]
		private void LogOperation(object arg = null)
		{
			var sb = new StringBuilder();

			// Frame 0 after skipping one frame is the calling pane method, whose name is used as
			// the operation label.
			var frame = new StackTrace(1).GetFrame(0);
			var methodName = frame.GetMethod().FormatMethod().Replace("GARSALIA.GraphicsPanes.GraphicsPane.", "");

			sb.Append($"{_paneID}: ").Append(methodName);

			if (arg is IEnumerable<object> list)
			{
				sb.Append(", ").Append(list.FormatObSet());
			}
			else if (arg != null)
			{
				sb.Append(", ").Append(arg.ToString());
			}

			logger.Trace(sb.ToString());
		}



		//
		//  trying out the absolute minimum information handling
		//  for each request so that we can mark the types of callback code triggered.
		//
		private readonly HashSet<Type> _latestOnlyTypesFromApp = new HashSet<Type>()
		{
			typeof(AutoScaleRequest),
			typeof(DumpDiagnosticFileRequest),
			typeof(RemoveAllGraphicsRequest),
			typeof(SetCameraStateRequest),
			typeof(SetPresetViewRequest),
			typeof(ForceHardRefreshRequest),
			typeof(UpdateRequestedByProviderRequest),
			typeof(WindowSizeChangedFromProviderRequest),
		};



		public void UpdateGraphicsForObjects(IEnumerable<object> objs, int updateLevel = 999)
		{
			if (objs == null)
				return;

			//
			//  make a copy of the data so that if the user does further processing on their
			//  dataset we don't get hosed.
			//
			var validObs = objs.Where(o => o != null).ToList();
			if (!validObs.Any())
				return;

			SubmitRequest(new UpdateGraphicsForObjectsRequest(this) { Obs = validObs, UpdateLevel = updateLevel });
		}


		public void RemoveGraphicsForObjects(IEnumerable<object> objs)
		{
			if (objs == null)
				return;

			//
			//  make a copy of the data so that if the user does further processing on their
			//  dataset we don't get hosed.
			//
			var validObs = objs.Where(o => o != null).ToList();
			if (!validObs.Any())
				return;

			SubmitRequest(new RemoveGraphicsForObjectsRequest(this) { Obs = validObs });
		}


		public void RemoveAndUpdateGraphicsForObjects(IEnumerable<object> objs)
		{
			if (objs == null)
				return;

			//
			//  make a copy of the data so that if the user does further processing on their
			//  dataset we don't get hosed.
			//
			var validObs = objs.Where(o => o != null).ToList();
			if (!validObs.Any())
				return;

			SubmitRequest(new RemoveAndUpdateGraphicsForObjects(this) { Obs = validObs });
		}



		public void RemoveAllGraphics()
		{
			SubmitRequest(new RemoveAllGraphicsRequest(this));
		}





		//
		//  computes the actual shutdown action if you want to wait for it before you do anything else.
		//  return this event in addition to the actual shutdown work so the caller can decide
		//  when or if to wait.
		//
		public ManualResetEvent Shutdown()
		{
			//
			//  if we already shutdown return the prior event
			//
			if (_shutdownCompleteEvent != null)
				return _shutdownCompleteEvent;

			_shutdownCompleteEvent = new ManualResetEvent(false);

			if (IsRequestQueueShieldActive)
				return _shutdownCompleteEvent;

			//
			//  clear out the translator sets - delete associated provider objects...
			//
			TranslatorSet.Shutdown();
			logger.Trace($"{_paneID}: translator set shutdown");

			var sr = new ShutdownRequest(this);
			SubmitRequest(sr);

			logger.Trace($"{_paneID}: shutdown request submitted to Q");

			return _shutdownCompleteEvent;
		}


		//
		//  called from within processing the queue - make sure all cleanup happens within the queue.
		//  called from ShutdownRequest - internal use only.
		//
		internal void InternalShutdown()
		{
			logger.Trace($"{_paneID}: processing shutdown request from Q");
			// Provider shutdown runs on the queue thread, inside the processing lock, before the
			// tracked entity sets are cleared.
			GraphicsProvider.Shutdown();

			foreach (var es in _trackedGraphicsEntities.Values)
			{
				es.Clear();
			}
			_trackedGraphicsEntities.Clear();

			logger.Trace($"{_paneID}: shutdown sequence complete");

			//
			//  do this last!
			//  necessary for OpenGL to call its cleanup methods before the OpenGL context is destroyed -
			//  must be done in order so we have to schedule this stuff to do them in the order given.
			//
			Task.Run(() =>
			{
				_requestQueueProcessor.Dispose();
				_shutdownCompleteEvent.Set();
			});
		}



		//
		//  callers can pause graphics updates to have better control of performance.
		//
		
		public void PauseGraphicalUpdates()
		{
			if (IsRequestQueueShieldActive)
				return;

			SubmitRequest(new PauseGraphicalUpdatesRequest(this));
		}


		public void InnerPauseGraphicalUpdates()
		{
			_graphicalUpdatesPaused = true;
		}


		
		public void ResumeGraphicalUpdates()
		{
			if (IsRequestQueueShieldActive)
				return;

			SubmitRequest(new ResumeGraphicalUpdatesRequest(this));
		}


		public void InnerResumeGraphicalUpdates()
		{
			_graphicalUpdatesPaused = false;
		}



		public void WaitForQueueToCatchUp()
		{
			if (IsRequestQueueShieldActive)
				return;

			// When the processor is paused, this returns immediately instead of waiting on a
			// marker that would not be processed.
			if (_requestQueueProcessor.Paused == false)
			{
				_requestQueue.MarkQueueAndWaitForMarkerToBeProcessed();
			}
		}



		public double SelectionProximityInInches
		{
			get
			{
				var r = new PropertyGetRequest<double>(this)
				{
					PropName = "SelectionProximityInInches",
					Getter = () => GraphicsProvider.SelectionProximityInInches
				};
				SubmitRequest(r);
				// The result is valid only because SubmitRequest blocks for function requests. If
				// the shield is up or the processor is paused, this returns whatever Result holds
				// without waiting.
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<double>(this)
				{
					PropName = "SelectionProximityInInches",
					Setter = (val) => GraphicsProvider.SelectionProximityInInches = val,
					PropValue = value
				});
			}
		}



		public object LoadSceneObjectFromFile(string file)
		{
			if (IsRequestQueueShieldActive)
				return null;

			// This bypasses the queue and calls the provider on the caller's thread.
			return GraphicsProvider?.LoadSceneObjectFromFile(file)?.Data;
		}



		public void SaveGraphicalCADEntitiesAsSceneObjects()
		{
			SubmitRequest(new SaveGraphicalCADEntitiesAsSceneObjectsRequest(this));
		}



		public WindowRect? ComputeExtent(IEnumerable<object> obs, IEnumerable<Sphere> spheres, 
                                         CameraState checkAtCameraState = null)
		{
			List<object> obsForRequest = new List<object>();
			if (obs != null)
			{
				obsForRequest = obs.Where(o => o != null).ToList();
			}

			List<Sphere> spheresForRequest = new List<Sphere>();
			if (spheres != null)
			{
				spheresForRequest = spheres.Where(s => s != null).ToList();
			}

            //
            //  RequestBase.ProcessRequest already checked if there are no obs and no spheres
            //  it changes the output value of WindowRect to 0 instead. But we should not send such empty
            //  request in the first place
            //
            if ((!obsForRequest.HasElements()) && (!spheresForRequest.HasElements()))
				return null;

			var r = new ComputeExtentRequest(this)
			{
				Obs = obsForRequest,
				Spheres = spheresForRequest,
                CheckAtCameraState = checkAtCameraState
			};
			SubmitRequest(r);
			return r.Result;
		}



		public void DoMouseOverSelectionAtCurrentMousePos()
		{
			SubmitRequest(new DoMouseOverSelectionAtCurrentMousePosRequest(this));
		}



		public void UpdateForColorTheme()
		{
			SubmitRequest(new UpdateForColorThemeRequest(this));
		}



		public string GPUName
		{
			get
			{
				var r = new PropertyGetRequest<string>(this)
				{
					PropName = "GPUName",
					Getter = () => GraphicsProvider.GPUName
				};
				SubmitRequest(r);
				return r.Result;
			}
		}

		public UnitsProfile GraphicsUnitsProfile
		{
			get
			{
				var r = new PropertyGetRequest<UnitsProfile>(this)
				{
					PropName = "GraphicsUnitsProfile",
					Getter = () => GraphicsProvider.GraphicsUnitsProfile
				};
				SubmitRequest(r);
				return r.Result;
			}
		}



        public bool VisualEffectsEnabled
        {
            get
            {
                var r = new PropertyGetRequest<bool>(this)
                {
                    PropName = "VisualEffectsEnabled",
                    Getter = () => GraphicsProvider.VisualEffectsEnabled
                };
                SubmitRequest(r);
                return r.Result;
            }
            set
            {
                SubmitRequest(new PropertySetRequest<bool>(this)
                {
                    PropName = "VisualEffectsEnabled",
                    Setter = (val) => GraphicsProvider.VisualEffectsEnabled = val,
                    PropValue = value
                });
            }
        }


        public bool EyeDomeLightingEnabled
        {
            get
            {
                var r = new PropertyGetRequest<bool>(this)
                {
                    PropName = "EyeDomeLightingEnabled",
                    Getter = () => GraphicsProvider.EyeDomeLightingEnabled
                };
                SubmitRequest(r);
                return r.Result;
            }
            set
            {
                SubmitRequest(new PropertySetRequest<bool>(this)
                {
                    PropName = "EyeDomeLightingEnabled",
                    Setter = (val) => GraphicsProvider.EyeDomeLightingEnabled = val,
                    PropValue = value
                });
            }
        }


		public SelectionModeFeatures MouseOverSelectionModeFeatures
		{
			get
			{
				var r = new PropertyGetRequest<SelectionModeFeatures>(this)
				{
					PropName = "MouseOverSelectionModeFeatures",
					Getter = () => GraphicsProvider.MouseOverSelectionModeFeatures
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<SelectionModeFeatures>(this)
				{
					PropName = "MouseOverSelectionModeFeatures",
					Setter = (val) => GraphicsProvider.MouseOverSelectionModeFeatures = val,
					PropValue = value
				});
			}
		}
		


		public SelectionModeFeatures MouseClickSelectionModeFeatures
		{
			get
			{
				var r = new PropertyGetRequest<SelectionModeFeatures>(this)
				{
					PropName = "MouseClickSelectionModeFeatures",
					Getter = () => GraphicsProvider.MouseClickSelectionModeFeatures
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<SelectionModeFeatures>(this)
				{
					PropName = "MouseClickSelectionModeFeatures",
					Setter = (val) => GraphicsProvider.MouseClickSelectionModeFeatures = val,
					PropValue = value
				});
			}
		}



		public SelectionModeFeatures GeomSelectionModeFeatures
		{
			get
			{
				var r = new PropertyGetRequest<SelectionModeFeatures>(this)
				{
					PropName = "GeomSelectionModeFeatures",
					Getter = () => GraphicsProvider.GeomSelectionModeFeatures
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<SelectionModeFeatures>(this)
				{
					PropName = "GeomSelectionModeFeatures",
					Setter = (val) => GraphicsProvider.GeomSelectionModeFeatures = val,
					PropValue = value
				});
			}
		}



		public bool ShowDiagnostics
		{
			get
			{
				var r = new PropertyGetRequest<bool>(this)
				{
					PropName = "ShowDiagnostics",
					Getter = () => GraphicsProvider.ShowDiagnostics
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<bool>(this)
				{
					PropName = "ShowDiagnostics",
					Setter = (val) => GraphicsProvider.ShowDiagnostics = val,
					PropValue = value
				});
			}
		}
		


		public bool ShowAxisTriad
		{
			get
			{
				var r = new PropertyGetRequest<bool>(this)
				{
					PropName = "ShowAxisTriad",
					Getter = () => GraphicsProvider.ShowAxisTriad
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<bool>(this)
				{
					PropName = "ShowAxisTriad",
					Setter = (val) => GraphicsProvider.ShowAxisTriad = val,
					PropValue = value
				});
			}
		}


		public WindowRect AxisTriadWindowRect
		{
			get
			{
				var r = new PropertyGetRequest<WindowRect>(this)
				{
					PropName = "AxisTriadWindowRect",
					Getter = () => GraphicsProvider.AxisTriadWindowRect
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<WindowRect>(this)
				{
					PropName = "AxisTriadWindowRect",
					Setter = (val) => GraphicsProvider.AxisTriadWindowRect = val,
					PropValue = value
				});
			}
		}



		public void SetAxisTriadFrame(NTransform triadTransform)
		{
			SubmitRequest(new PropertySetRequest<NTransform>(this)
			{
				PropName = "AxisTriadFrame",
				Setter = (val) => GraphicsProvider.AxisTriadFrame = val,
				PropValue = triadTransform
			});
		}



		public bool ShowFPSMeter
		{
			get
			{
				var r = new PropertyGetRequest<bool>(this)
				{
					PropName = "ShowFPSMeter",
					Getter = () => GraphicsProvider.ShowFPSMeter
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<bool>(this)
				{
					PropName = "ShowFPSMeter",
					Setter = (val) => GraphicsProvider.ShowFPSMeter = val,
					PropValue = value
				});
			}
		}


		public Color BackgroundColor
		{
			get
			{
				var r = new PropertyGetRequest<Color>(this)
				{
					PropName = "BackgroundColor",
					Getter = () => GraphicsProvider.BackgroundColor
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<Color>(this)
				{
					PropName = "BackgroundColor",
					Setter = (val) => GraphicsProvider.BackgroundColor = val,
					PropValue = value
				});
			}
		}



		public DisplayMode DisplayMode
		{
			get
			{
				var r = new PropertyGetRequest<DisplayMode>(this)
				{
					PropName = "DisplayMode",
					Getter = () => GraphicsProvider.DisplayMode
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<DisplayMode>(this)
				{
					PropName = "DisplayMode",
					Setter = (val) => GraphicsProvider.DisplayMode = val,
					PropValue = value
				});
			}
		}



		public Color EdgeColor
		{
			get
			{
				var r = new PropertyGetRequest<Color>(this)
				{
					PropName = "EdgeColor",
					Getter = () => GraphicsProvider.EdgeColor
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<Color>(this)
				{
					PropName = "EdgeColor",
					Setter = (val) => GraphicsProvider.EdgeColor = val,
					PropValue = value
				});
			}
		}


		public Color HighlightColor
		{
			get
			{
				var r = new PropertyGetRequest<Color>(this)
				{
					PropName = "HighlightColor",
					Getter = () => GraphicsProvider.HighlightColor
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<Color>(this)
				{
					PropName = "HighlightColor",
					Setter = (val) => GraphicsProvider.HighlightColor = val,
					PropValue = value
				});
			}
		}


		public Color SelectColor
		{
			get
			{
				var r = new PropertyGetRequest<Color>(this)
				{
					PropName = "SelectColor",
					Getter = () => GraphicsProvider.SelectColor
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<Color>(this)
				{
					PropName = "SelectColor",
					Setter = (val) => GraphicsProvider.SelectColor = val,
					PropValue = value
				});
			}
		}


		public Color HighlectColor
		{
			get
			{
				var r = new PropertyGetRequest<Color>(this)
				{
					PropName = "HighlectColor",
					Getter = () => GraphicsProvider.HighlectColor
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<Color>(this)
				{
					PropName = "HighlectColor",
					Setter = (val) => GraphicsProvider.HighlectColor = val,
					PropValue = value
				});
			}
		}


		public Color SelectionBoxOutlineColor
		{
			get
			{
				var r = new PropertyGetRequest<Color>(this)
				{
					PropName = "SelectionBoxOutlineColor",
					Getter = () => GraphicsProvider.SelectionBoxOutlineColor
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<Color>(this)
				{
					PropName = "SelectionBoxOutlineColor",
					Setter = (val) => GraphicsProvider.SelectionBoxOutlineColor = val,
					PropValue = value
				});
			}
		}


		public Color SelectionBoxFillColor
		{
			get
			{
				var r = new PropertyGetRequest<Color>(this)
				{
					PropName = "SelectionBoxFillColor",
					Getter = () => GraphicsProvider.SelectionBoxFillColor
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<Color>(this)
				{
					PropName = "SelectionBoxFillColor",
					Setter = (val) => GraphicsProvider.SelectionBoxFillColor = val,
					PropValue = value
				});
			}
		}


        public Color PMITextColor
        {
            get
            {
                var r = new PropertyGetRequest<Color>(this)
                {
                    PropName = "PMITextColor",
                    Getter = () => GraphicsProvider.PMITextColor
                };
                SubmitRequest(r);
                return r.Result;
            }
            set
            {
                SubmitRequest(new PropertySetRequest<Color>(this)
                {
                    PropName = "PMITextColor",
                    Setter = (val) => GraphicsProvider.PMITextColor = val,
                    PropValue = value
                });
            }
        }



		public bool EnablePolySelect
		{
			get
			{
				var r = new PropertyGetRequest<bool>(this)
				{
					PropName = "EnablePolySelect",
					Getter = () => GraphicsProvider.EnablePolySelect
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<bool>(this)
				{
					PropName = "EnablePolySelect",
					Setter = (val) => GraphicsProvider.EnablePolySelect = val,
					PropValue = value
				});
			}
		}


		public bool EnableBoxSelect
		{
			get
			{
				var r = new PropertyGetRequest<bool>(this)
				{
					PropName = "EnableBoxSelect",
					Getter = () => GraphicsProvider.EnableBoxSelect
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<bool>(this)
				{
					PropName = "EnableBoxSelect",
					Setter = (val) => GraphicsProvider.EnableBoxSelect = val,
					PropValue = value
				});
			}
		}


        public bool EnableOrbitOperator
        {
            get
            {
                var r = new PropertyGetRequest<bool>(this)
                {
                    PropName = "EnableOrbitOperator",
                    Getter = () => GraphicsProvider.EnableOrbitOperator
                };
                SubmitRequest(r);
                return r.Result;
            }
            set
            {
                SubmitRequest(new PropertySetRequest<bool>(this)
                {
                    PropName = "EnableOrbitOperator",
                    Setter = (val) => GraphicsProvider.EnableOrbitOperator = val,
                    PropValue = value
                });
            }
        }


 		public bool EnableOperators
		{
			get
			{
				var r = new PropertyGetRequest<bool>(this)
				{
					PropName = "EnableOperators",
					Getter = () => GraphicsProvider.EnableOperators
				};
				SubmitRequest(r);
				return r.Result;
			}
			set
			{
				SubmitRequest(new PropertySetRequest<bool>(this)
				{
					PropName = "EnableOperators",
					Setter = (val) => GraphicsProvider.EnableOperators = val,
					PropValue = value
				});
			}
		}



		public void CompleteCurrentPolySelect(GraphicalSelectionMethod selMethod)
		{
			SubmitRequest(new CompleteCurrentPolySelectRequest(this) { SelMethod = selMethod });
		}



		public void CancelCurrentPolySelect()
		{
			SubmitRequest(new CancelCurrentPolySelectRequest(this));
		}



		public void DumpDiagnosticFile(string filePath)
		{
			SubmitRequest(new DumpDiagnosticFileRequest(this) { FilePath = filePath });
		}



		public void SetPresetView(PresetView pv, bool animate = true, NTransform relativeToFrame = null)
		{
			SubmitRequest(new SetPresetViewRequest(this) {  PV = pv, Animate = animate, RelativeToFrame = relativeToFrame });

		}


		public void SetProjection(Projection proj)
		{
			SubmitRequest(new SetProjectionRequest(this) { Proj = proj });
		}



		public CameraState GetAutoscaledCamera(NUnitVector viewDirection, NUnitVector upDirection,
					IEnumerable<object> obsToFit = null, IEnumerable<Sphere> spheresToFit = null,
					double? desiredPaddingInWindowUnits = null)
		{
			if (obsToFit != null)
			{
				var objs = obsToFit.Where(o => o != null);
				// An input that is all nulls becomes null, so the request behaves as if nothing
				// was passed.
				if (objs.Any())
				{
					obsToFit = objs;
				}
				else
				{
					obsToFit = null;
				}
			}

			if (spheresToFit != null)
			{
				var objs = spheresToFit.Where(o => o != null);
				if (objs.Any())
				{
					spheresToFit = objs;
				}
				else
				{
					spheresToFit = null;
				}
			}

			var r = new GetAutoscaledCameraRequest(this)
			{
				ViewDirection = viewDirection,
				UpDirection = upDirection,
				ObsToFit = obsToFit,
				SpheresToFit = spheresToFit,
				DesiredPaddingInWindowUnits = desiredPaddingInWindowUnits
			};
			SubmitRequest(r);
			return r.Result;
		}


		public CameraState GetCameraState()
		{
			// This returns a copy of the state cached after the last rendered batch, not a live
			// query to the provider.
			return new CameraState(_lastCameraState ?? new CameraState());
		}


		public void SetCameraState(CameraState cs,
									double transitionTimeSecs = 0.0,
									double[] animationShape = null,
									bool stopInProgressAnimation = true)
		{
			SubmitRequest(new SetCameraStateRequest(this)
			{
				CS = cs,
				TransitionTimeSecs = transitionTimeSecs,
				AnimationShape = animationShape,
				StopInProgressAnimation = stopInProgressAnimation
			});
		}


		public void StopCameraAnimation()
		{
			SubmitRequest(new StopCameraAnimationRequest(this));
		}



		public void AutoScale(IEnumerable<object> obs = null, IEnumerable<Sphere> spheres = null,
				double? desiredPaddingInWindowUnits = null)
		{
			if (obs != null)
			{
				var objs = obs.Where(o => o != null).ToList();
				if (objs.Any())
				{
					obs = objs;
				}
				else
				{
					obs = null;
				}
			}

			if (spheres != null)
			{
				var objs = spheres.Where(o => o != null).ToList();
				if (objs.Any())
				{
					spheres = objs;
				}
				else
				{
					spheres = null;
				}
			}

			SubmitRequest(new AutoScaleRequest(this)
			{
				Obs = obs,
				Spheres = spheres,
				DesiredPaddingInWindowUnits = desiredPaddingInWindowUnits
			});
		}



		public void DoCalloutLeaderLineVisibilityCheck(IGraphicsCalloutLeaderLine lli, bool alwaysNotify)
		{
			SubmitRequest(new DoCalloutLeaderLineVisibilityCheckRequest(this)
			{
				LeaderLine = lli,
				AlwaysNotify = alwaysNotify
			});
		}


		public void LookAt(NVector pt, double cameraTransitionTimeSecs)
		{
			SubmitRequest(new LookAtRequest(this) { Pt = pt, CameraTransitionTimeSecs = cameraTransitionTimeSecs });
		}



		public Image CaptureGraphicsToImage(double scaleFactor = 1.0)
		{
			var r = new CaptureSceneToImageRequest(this) { ScaleFactor = scaleFactor };
			SubmitRequest(r);
			return r.Result;
		}



		public void SetClippingPlanes(IEnumerable<Plane> clippingPlanes)
		{
			SubmitRequest(new SetClippingPlanesRequest(this)
			{
				ClippingPlanes = clippingPlanes.Where(o => o != null).ToList()
			});
		}



		public IEnumerable<NPoint> ConvertWorldToUILayout(IEnumerable<NVector> worldPts, double layoutWidth = 0.0, double layoutHeight = 0.0)
		{
			var r = new ConvertWorldToUILayoutRequest(this)
			{
				WorldPts = worldPts.Where(o => o != null),
				LayoutWidth = layoutWidth,
				LayoutHeight = layoutHeight
			};
			SubmitRequest(r);
			return r.Result;
		}



		public IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<NVector> worldPts)
		{
			var r = new ConvertWorldToWindowRequest(this)
			{
				WorldPts = worldPts.Where(o => o != null)
			};
			SubmitRequest(r);
			return r.Result;
		}



		public void ForceHardRefresh(bool pushCanvasSize = false)
		{
			SubmitRequest(new ForceHardRefreshRequest(this) { PushCanvasSize = pushCanvasSize });
		}



		//
		//  this method should be the common method all gfx driver code must call in the main app
		//  to properly interact with graphics translators.
		//
		private void SubmitRequest(RequestBase req)
		{
			// After shutdown raises the shield, every submission is dropped silently.
			// Function-style requests then return whatever their Result defaults to.
			if (IsRequestQueueShieldActive)
				return;

			//
			//  check if this request passes the filter - if not skip it immediately.
			//
			var requestPassesFilter = req.DoesRequestPassObjectFilter();
			if (!requestPassesFilter)
				return;

			//
			//  ok the Q takes care of saving every request submitted and processing the queue.
			//
			req.Enqueue(_requestQueue);

			//
			//  any function that forces a thread sync return values are basically wrong when Qs are being used.
			//  if the pane has marked itself as supporting periodic Q time extension (for processing more events)
			//  then function calls will always require a sync because the Qs are out of touch for extended times.
			//
			//  Also if the Q has been paused for some reason, functions have to sync because the
			//  queue is probably being drained.
			//
			if (req is FuncRequest && !_requestQueueProcessor.Paused)
			{
				_requestQueue.MarkQueueAndWaitForMarkerToBeProcessed();
			}
		}


		//
		//  metadata is object - derived from RequestBase (for/from outside this function)
		//  or some Marker-based class that we protect against here.
		//
		public void OnProcessRequests(List<object> data)
		{
			// The stopwatch starts before the empty-batch check, so the frames-per-second sample
			// covers the coalescing pass as well as the processing itself.
			Stopwatch sw = Stopwatch.StartNew();

			if (data == null || data.Count == 0)
				return;

			//
			//  reset the pending camera change request
			//
			_lastCSRFromProvider = null;

			//
			//  maybe not 100% safe but we are gonna attempt to make these kinds of data structure operations
			//  super-fast by doing a shallow copy coming out of the concurrent Q that must be processed in the
			//  other thread. Bad things could happen. Let's see if we can use some more lock hints (long time)
			//  to make this all work.
			//
			var uniquedTypes = new Dictionary<object, System.Tuple<int, int>>();
			// Only ever read in this method. Nothing shown here adds to it, so the removed-object
			// checks below depend on entries it never receives.
			var removedOneTypes = new HashSet<object>();

			//
			//  we process all the events in the last 30 times chunk
			//  to consolidate all the individual callbacks in the list into one callback.
			//
			var uniquedTypes2 = new HashSet<Type>();
			var firstMouseEventFound = false;
			// This holds the newest provider camera-change request in the batch. All of them are
			// nulled in the list, and only this one is replayed after the main processing loop.
			CameraChangedFromProviderRequest loopedCamChg = null;

			//
			//  if we have to shutdown this queue system, figure that out first
			//  because we will just have to process one request and then stop...
			//
			var sr = data.OfType<ShutdownRequest>().FirstOrDefault();

			
			//
			//  we need to accumulate mousedown type events and process them AFTER
			//  all the "empty" requests we create so we run into other problems of moving objects to
			//  the mouse position but the mouse position doesn't get moved before it happens.
			//
			//  To test - load two tori, move the first around, then click on the 2nd and watch the thing
			//  display the possible drop coordinates until moving the mouse an extra time sync's it up.
			//
			var mouseDownEvents = new List<object>();


			//
			//  go BACKWARDS to start at the most recently submitted/appended events in the list
			//  and then create "condensed" events that will snag more recent callback requests
			//  so we actually on;y process stuff once. This has to go backwards for the iteration
			//  and indexing to work.
			//
			for (var i = data.Count - 1; (i >= 0) && (sr == null); i--)
			{
				var metaData = data[i];

				//
				//  if the incoming object is a null, just check the gfx provider state changed flag
				//  since it's never null...
				//
				var metaDataType = metaData?.GetType();

				//
				//  If we already processed a later request of the same type - throw this one away.
				//
				if (_latestOnlyTypesFromApp.Contains(metaDataType))
				{
					if (uniquedTypes2.Contains(metaDataType))
					{
						// Nulling the slot drops the request while leaving its position in the
						// list, so GarsaliaQueue.ProcessQueueMarkers can still use the list.
						data[i] = null;
						continue;
					}
					else
					{
						uniquedTypes2.Add(metaDataType);
					}
				}


				if (metaData is UpdateGraphicsForObjectRequest)
				{
					var ugr = metaData as UpdateGraphicsForObjectRequest;

					//
					//  if the update request update level takes the obj's entities beyond deleted 
					//  state, then throw the request away.
					//
					if (removedOneTypes.Contains(ugr.Ob))
					{
						//
						//  we have to null out the data struct because the Q uses this info to determine
						//  who has to get called by the marker.
						//
						data[i] = null;
					}
					else if (uniquedTypes.TryGetValue(ugr.Ob, out var item))
					{
						//
						//  if there is already an update request for this object then
						//  null out the one we already found if the currently processing
						//  update request preempts it.
						//
						var priorUpdateLevel = item.Item1;
						var priorI = item.Item2;

						// The highest update level wins, and on a tie the newer request wins. For
						// example, if a level-999 request is submitted and then a level-100
						// request for the same object, the walk meets the 100 first. It then finds
						// the older 999, nulls the newer 100, and stores 999 with the older index.
						if (priorUpdateLevel >= ugr.UpdateLevel)
						{
							data[i] = null;
						}
						else
						{
							// The older request carries the higher level, so it replaces the
							// stored entry, and the newer, weaker one is nulled.
							uniquedTypes[ugr.Ob] = new System.Tuple<int, int>(ugr.UpdateLevel, i);

							//
							//  we have to null out the data struct because the Q uses this info to determine
							//  who has to get called by the marker.
							//
							data[priorI] = null;
						}
					}
					else
					{
						uniquedTypes[ugr.Ob] = new System.Tuple<int, int>(ugr.UpdateLevel, i);
					}
				}
				else if (metaData is RemoveGraphicsForObjectRequest)
				{
					var rgr = metaData as RemoveGraphicsForObjectRequest;

					//
					//  if we have already found an update request for this object, that is bad,
					//  null out the data struct because the Q uses this info to determine
					//  who has to get called by the marker mechanism.
					//  Also if this object has already been removed as an earlier/prior event,
					//  it is ok to clear that request.
					//
					if (uniquedTypes.TryGetValue(rgr.Ob, out var item2))
					{
						// A newer update request for the same object already exists, so this older
						// remove request is dropped.
						data[i] = null;
					}
					else if (removedOneTypes.Contains(rgr.Ob))
					{
						data[i] = null;
					}
				}
				else if (metaData is MouseEventFromProviderRequest)
				{
					var ev = metaData as MouseEventFromProviderRequest;

					//
					//  only process the first visitation to UpdateMouseOverSelect
					//  or PolySelectPointAdded in the last batch...
					//
					//  we changed MouseEvents to MouseOverEvents so relieve some pressure
					//  when the default processing triggers our stream (in the app). We had optimized the number
					//  of mouse move events all the way down to one event and then based our app code around
					//  processing one set of down/move/up events all from the one callback we got for cleaning it up,
					//  but it turns out the default app mouse-move code relied on a timer to ensure user events cleared.
					//
					//  So now we permit multiple mouse[over/move] events and add SingleClickSelect-style
					//  optimizations to drop events that are in the way and already queued up behind other events.
					//
					if (ev.EventAction == MouseEventActionType.Move)
					{
						// Only the newest mouse-over in the batch is kept. Down events and other
						// actions are not thinned here.
						if (firstMouseEventFound)
						{
							data[i] = null;
						}
						else
						{
							firstMouseEventFound = true;
						}

                    }
                    else if (ev.EventAction == MouseEventActionType.ButtonDown)
                    {
						//
						//  always insert at the front of the list so we get MouseDown events processed in the correct order.
						//
						mouseDownEvents.Insert(0, metaData);
						data[i] = null;
                    }
                }
				else if (metaData is CameraChangedFromProviderRequest)
				{
					var ccr = metaData as CameraChangedFromProviderRequest;

					//
					//  we look backward (more recent) to find the latest camera change request.
					//  if it happens to be in the default request jitter then we'll accept it...
					//
					if (loopedCamChg == null)
					{
						loopedCamChg = ccr;
					}

					//
					//  we always null out the 2nd-order camera change requests.
					//
					data[i] = null;
				}
				
			}

			//
			//  if we have a shutdown request, handle it first and don't do anything else.
			//
			lock (_requestProcessingLock)
			{
                int numProcessed = 0;
                bool renderUpdated = false;
				if (sr != null)
				{
					// With a shutdown request present, markers are released before the shield goes
					// up, so callers waiting in MarkQueueAndWaitForMarkerToBeProcessed are not
					// left blocked. The shield is then raised before the shutdown runs, and every
					// later public call becomes a no-op.
					GarsaliaQueue.ProcessQueueMarkers(data);
					_requestQueue.ActivateShield();
					sr.ProcessRequest();

					return;
				}


				//
				//  Handle those mouse down events - have to do this before we start running any
				//  other callbacks because the downs have to go ahead of all the new GFX-related events
				//  we are adding for the current time.
				//
				foreach (var metaData in mouseDownEvents.Concat(data))
				{
					var requestBase = metaData as RequestBase;
					if (requestBase != null)
					{
						requestBase.ProcessRequest();
						numProcessed++;

						// Only requests that report RequiresSceneUpdate trigger the scene update,
						// provider update and camera capture below. A batch of pure queries does
						// not redraw.
						if (requestBase.RequiresSceneUpdate)
						{
							renderUpdated = true;
						}
					}
				}

                //
				//  the loop back to the furthest back event insertion for the camera change event didn't
				//  set anything on this object.
                //
                if (loopedCamChg != null)
				{
					loopedCamChg.ProcessRequest();
					numProcessed++;
				}


				//
				//  always do this last because it "overrides" all other camera-change events that might have come in.
				//
				var csr = _lastCSRFromProvider;
				if (csr != null)
				{
					// A provider-originated camera request always forces a render, even when
					// nothing else in the batch asked for one.
					csr.ProcessRequest();
					renderUpdated = true;
				}

				//
				//  assess the final state of the data structure
				//
				if (renderUpdated && (!_graphicalUpdatesPaused))
				{
					//
					//  update render callback happens when something has changed.
					//
					TranslatorSet?.OnSceneUpdate(_trackedGraphicsEntities);

					//
					//  update the underlying gfx pane.
					//  this is how the actual mouseover material select/pick code gets run, which
					//  ends up causing additional callbacks to this pane class.
					//
					GraphicsProvider.Update();

					//
					//  in case the scene has changed generate a final callback to the application
					//  that describes the camera state - this is how the requester can get a hold of the
					//  updated camera state from the provider.
					//
					//  See the comments at the end of the RequestBase class for more discussion on this 
					//  topic.
					//
					var cs = GraphicsProvider.GetCameraState();

					//
					//  we trade off the fact that this is an expensive operation (due to allocation of the transform
					//  objects) for just-in-time access to the prevailing camera spec which is
					//  important since the render may have changed the camera state during the
					//  processing loop above.
					//
					_lastCameraState = new CameraState(cs);

					// Milliseconds are converted to frames per second for the whole batch. For
					// example, 20 ms elapsed gives 1000 / 20 = 50.
					var newFPSSample = 1000.0 / sw.Elapsed.TotalMilliseconds;

					GraphicsProvider.AddFPSSample(newFPSSample);
				}

				//
				//  preserve the original numbers for debugging... in case something goes wrong.
				//  this is valid (but not 100% sure it is useful to expose) because the attached event
				//  processes are obviously unaware of how we are running our queues, and yet they just assume
				//  that everything between marker events is a complete set of work they want processed.
				//
				GarsaliaQueue.ProcessQueueMarkers(data);
			}
        }


        /// <summary>
        /// This reads the container directly and is not queued.
        /// </summary>
        public double DisplayScaleFactor => _graphicsPaneContainer.DisplayScaleFactor;

		public void OnGraphicsFilesDropped(IEnumerable<string> files)
		{
			SubmitRequest(new SelectionFilesDroppedEventRequest(this, _graphicsPaneContainer) { Files = files });
		}


		public void OnGraphicsEntityMouseOver(SelectedEntityInfo selEntityInfo,
												MouseOverEventType mouseOverEventType,
												Ray selRay)
		{
			SubmitRequest(new SelectionMouseOverEventRequest(this, _graphicsPaneContainer)
			{
				SelEntityInfo = selEntityInfo,
				MouseOverEventType = mouseOverEventType,
				SelRay = selRay
			});
		}


		public void OnGraphicsEntityMouseSelect(SelectedEntityInfo selEntityInfo,
												GraphicalSelectionMethod selMethod,
												Ray selRay)
		{
			SubmitRequest(new SelectionMouseSelectEventRequest(this, _graphicsPaneContainer)
			{
				SelEntityInfo = selEntityInfo,
				SelMethod = selMethod,
				SelRay = selRay
			});
		}


		public void OnGraphicsEntitiesGeomSelect(List<SelectedEntityInfo> selEntityInfoList,
												  GraphicalSelectionMethod selMethod,
												  Ray selRay)
		{
			SubmitRequest(new SelectionGeomSelectEventRequest(this, _graphicsPaneContainer)
			{
				SelEntityInfoList = selEntityInfoList,
				SelMethod = selMethod,
				SelRay = selRay
			});
		}


		public void OnPolySelectPointAdded(WindowPos ptLoc)
		{
			SubmitRequest(new SelectionPolySelectPointAddedRequest(this, _graphicsPaneContainer) { PtLoc = ptLoc });
		}


		public void OnGraphicsEntityDrag(IGraphicsEntity gfx, NVector startPosWorld, NVector endPosWorld, Ray selRay)
		{
			SubmitRequest(new EntityDragEventRequest(this, _graphicsPaneContainer)
			{
				EntityToDrag = gfx,
				StartPosWorld = startPosWorld,
				EndPosWorld = endPosWorld,
				SelRay = selRay
			});
		}


		public void OnGraphicsCalloutLeaderLineVisibilityToggle(object calloutUserDataObj, bool visible)
		{
			SubmitRequest(new CalloutLeaderLineVisibilityToggleEventRequest(this, _graphicsPaneContainer)
			{
				CalloutUserDataObj = calloutUserDataObj,
				Visible = visible
			});
		}



        public void OnNewCameraStateRequestedByProvider(CameraState cs,
														double transitionTimeSecs = 0.0,
														double[] animationShape = null,
														bool stopInProgressAnimation = true,
														bool queuedRequest = false)
		{
			//
			//  we found a bug where we got stuck in a
			//  jitter situation that ended up draining events from the JS request side
			//  and causing our DoDrain code to spin forever.
			//
			//  The root cause is that IF gfx callbacks can be triggered from within
			//  the gfx provider itself - which is a highly probable circumstance in retrospect.
			//
			//  When a gfx callback occurs within the advance frame part of the gfx provider, which
			//  always runs on the gfx provider thread, if you call Unity's functions again while
			//  it is in that processing state, you hit a condition known as function re-entrancy.
			//  Essentially doing that doesn't cause an issue unless you did something in the 2nd-order
			//  callback on the gfx provider thread.  That's when it started fouling up.
			//
			//  So ok now we mark this as a special circumstance that queues up a new call later,  
			//  asynchronously. we get requests from the provider all the time to set the camera state
			//  (for example a zoom to sells option will cause this), but if we do this while processing
			//  an existing callback or queue of requests things get waaay complicated.
			//
			if (queuedRequest)
			{
                // The camera request is routed through the queue. It runs in a later batch instead
                // of re-entering the provider during its own callback.
                SetCameraState(cs, transitionTimeSecs, animationShape, stopInProgressAnimation);
                return;
			}

            SetCameraStateRequest csr = new SetCameraStateRequest(this)
			{
				CS = cs,
                TransitionTimeSecs = transitionTimeSecs,
                AnimationShape = animationShape,
				StopInProgressAnimation = stopInProgressAnimation,
			};

			// This is not enqueued. It is held here and applied at the end of the batch currently
			// being processed, overriding other camera changes in that batch. A later call within
			// the same batch replaces an earlier one.
			_lastCSRFromProvider = csr;

		}


		public void OnUpdateRequestedByProvider()
		{
			SubmitRequest(new UpdateRequestedByProviderRequest(this));
		}



		public void OnWindowSizeChanged(uint newWidth, uint newHeight)
		{
			SubmitRequest(new WindowSizeChangedFromProviderRequest(this) { NewWidth = newWidth, NewHeight = newHeight});
        }


		//
		//  this new version of the mouse event is how we plan to funnel "all" mouse events into the
		//  provider engine. This goes into the Q like all other app-driven requests, and is eventually
		//  "coalesced" into simpler events to prevent reduce the amount of work to only whats is necessary.
		//
		public void OnGraphicsMouseEvent(	object eventArgs, 
											ModifierKeysType modifierKeys, 
											object eventLoc,
											MouseEventActionType eventAction)
		{
			//
			//  simply pass this along to the Q.
			//
			SubmitRequest(new MouseEventFromProviderRequest(this)
			{
				EventArgs = eventArgs,
				ModifierKeys = modifierKeys,
				EventLoc = eventLoc,
				EventAction = eventAction
			});
		}


		public void OnGraphicsCameraChanged()
		{
			SubmitRequest(new CameraChangedFromProviderRequest(this, _graphicsPaneContainer));
		}



		public bool IsKeyPressed(object key, bool exclusive)
		{
			if (IsRequestQueueShieldActive)
				return false;

			// This goes straight to the container without passing through the queue.
			return _graphicsPaneContainer.IsKeyPressed(key, exclusive);
		}



		public void OnForceHardRefresh()
		{
			SubmitRequest(new ForceHardRefreshRequest(this));
		}
	}
}
