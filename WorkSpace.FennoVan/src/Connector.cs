using FennoVan.Communication.Messaging.Services.Metrology;
using Common.Logging;
using LanreFen.A2M.API;
using LanreFen.A2M.API.Model;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using AppContext = FennoVan.Communication.Messaging.Services.Metrology.AppContext;

namespace WorkSpace.FennoVan
{
	using IoC = UI.Injection.IoC;

	[System.Composition.Export(typeof(GARSALIA.WorkSpace.IWorkSpaceConnect))]
	[System.Composition.Shared]
	class Connector : GARSALIA.WorkSpace.IWorkSpaceConnect
	{
		#region fields
		private static ILog _logger = LogManager.GetLogger("WorkSpace.FennoVan.Connector");
		private IDisposable _thingsChangedEventToken;
		private IDisposable _facadeDiesToken;
		private bool _didConnect;
		private string _pendingInspireFileLoadPath;
		private LoadInitiatorType _loadInitiator;
		private MetrologyComponent _automationComponent;
		private ManualResetEvent _FennoVanLoadFinishedEvent = new ManualResetEvent(false);
		private InspireFennoVanIntegrator _integrator = new InspireFennoVanIntegrator();
		#endregion fields

		#region Properties
		public MetrologyComponent Component
		{
			get { return _automationComponent; }
		}
		public bool Connected
		{
			get { return _didConnect; }
		}
		#endregion //Properties

		#region IWorkSpaceConnect implementation
		public async Task<bool> Connect()
		{
			if ((bool)await ConnectBF())
			{
				return true;
			}

			return false;
		}

		public async Task<global::LanreFen.FennoVan.Core.Framework.Success> ConnectBF()
		{
			try
			{
				_logger.Info("Connect to FennoVan");

				// collect input args to case we need to pass them to MetrologyComponent
				string[] s = Environment.GetCommandLineArgs();
				// Element 0 of GetCommandLineArgs is the executable path and is dropped. For
				// example, {"app.exe", "/a", "/b"} becomes {"/a", "/b"}.
				string[] args = new string[s.Length - 1];
				for (int i = 1; i < s.Length; i++)
				{
					args[i - 1] = s[i];
				}

				_automationComponent = new MetrologyComponent(_logger, args);
				var result = await _automationComponent.Connect(CancellationToken.None);

				_didConnect = (bool)result;
				if (!(bool)result)
				{
					_logger.Info("Failed to Connect with FennoVan");
				}

				// A failed connect or a missing Projects collection tears everything down before
				// any handler is attached. No event subscriptions exist on this path.
				if (_automationComponent.Projects == null || !(bool)result)
				{
					Shutdown();
					return (global::LanreFen.FennoVan.Core.Framework.Success)false;
				}

				// The component connected but may not run as an external component. It is disposed
				// here as well, and Connect returns false.
				if (!_automationComponent.CanRunMetrologyExternalComponent)
				{
					Shutdown();
					return (global::LanreFen.FennoVan.Core.Framework.Success)false;
				}

				// Add event assignments
				_automationComponent.OnSwitchContext += OnSwitchContext;
				_automationComponent.OnCleanUp += OnCleanUp;
				_automationComponent.OnExit += OnExit;

				_automationComponent.OnLoad += OnLoadFromBf;
				_automationComponent.OnSave += OnSaveFromBf;

				_automationComponent.Measurements.OnMeasurementLines += OnMeasurementLines;
				_automationComponent.OnLoadFinished += OnLoadFinished;

				var eventAggregator = IoC.Current.Container.GetInstance<Prism.Events.IEventAggregator>();
				var thingsChangedEvent = eventAggregator.GetEvent<ThingsChangedEvent>();

				_thingsChangedEventToken = thingsChangedEvent.Subscribe(OnThingsChangedEvent);
				_automationComponent.Projects.OnProjectDeleted += OnProjectDeleted;

				// handle facadeless switches
				var appProjNotify = IoC.Current.Container.GetInstance<IAppProjectNotify>();
				_facadeDiesToken = appProjNotify.RegisterAppEvent(AppProjectEvent.FacadeWillDie, OnFacadeWillDieEvent);

				AddFennoVanInstrument();
			}
			catch (Exception e)
			{
				_logger.Info(e.Message);
				return (global::LanreFen.FennoVan.Core.Framework.Success)false;
			}
			return (global::LanreFen.FennoVan.Core.Framework.Success)true;
		}

		private void OnProjectDeleted(object sender, global::LanreFen.FennoVan.Core.Data.BfKey e)
		{
			_logger.Info("OnProjectDeleted Notification from FennoVan: " + e.ToString());
		}

		//
		// This event signals that the previous OnLoad event from FennoVan has been completed
		// so that a new OnLoad can now be issued
		//
		private void OnLoadFinished(object sender, EventArgs e)
		{
			// Releases the WaitOne in BeginPush. The event stays signalled until BeginPush resets
			// it for the next Inspire-initiated load.
			_FennoVanLoadFinishedEvent.Set();

			// Only a FennoVan-initiated load opens the .sai path remembered in OnLoadFromBf. For
			// an Inspire-initiated load the file is already open in Inspire.
			if (_loadInitiator == LoadInitiatorType.FennoVan)
			{
				// Open File is already run in an Async function
				// generally this is counter to convention but this
				// code needs to be threaded in order to wait for
				// the FennoVan file load to complete
				FacadelessRunner.RunOpenFile(_pendingInspireFileLoadPath, false);
			}
		}

		public void Shutdown()
		{
			// Tokens and the component may still be null if connect failed early, hence the
			// null-conditional calls. _didConnect is cleared before disposal so that the guarded
			// public methods stop touching the component.
			_thingsChangedEventToken?.Dispose();
			_facadeDiesToken?.Dispose();
			_didConnect = false;
			_automationComponent?.Dispose();
			_automationComponent = null;

			_integrator.CleanUp();
		}

		public void RequestWorkSpaceView()
		{
			_automationComponent?.RequestContextSwitch(AppContext.Metrology);
		}

		//
		// Return from User Requesting a switch into FennoVan
		//
		private void OnSwitchContext(object sender, AppContext e)
		{
			IoC.GetInstance<IApplicationHelper>().ShowMainWindowForFennoVan();
		}

		private void OnExit(object sender, EventArgs e)
		{
			_logger.Info("OnExit Notification from FennoVan");
			// Shutdown runs off FennoVan's notification thread. The task is not awaited, so OnExit
			// returns before cleanup completes.
			Task.Run(async () => { Shutdown(); });
		}

		private async void OnCleanUp(object sender, EventArgs e)
		{
			_logger.Info("OnCleanUp Notification from FennoVan");

			// We only want to invoke the Inspire CleanUp for user interaction with the FennoVan GUI
			// and not with Inspire initiated file actions
			if (_loadInitiator == LoadInitiatorType.Inspire)
			{
				_logger.Info("OnCleanUp Ignored during Inspire Initiated File Load Process!");
				return;
			}
			await FacadelessRunner.RunNewFile(false);
		}

		//
		// This is the fundamental file interchange Inspire/FennoVan.  Inspire will open
		// the .sai file matching the file FennoVan loads
		//
		private void OnLoadFromBf(object sender, LanreFen.A2M.API.Interfaces.LoadEventArgs e)
		{
			_logger.Info("OnLoadFromBf Notification from FennoVan: " + e.Filename);

			// first clean-up previous MetrologyProject data, if any
			_integrator.CleanUp();
			var guid = _integrator.ActiveFacade.Building.Root.SerialNumber;
			var project = FindProject(guid);
			if (project != null)
			{
				_automationComponent.Projects.RemoveProject(project);
			}

			// Create a FennoVan file name .sai analog to e.Filename
			var directory = System.IO.Path.GetDirectoryName(e.Filename);
			var baseName = System.IO.Path.GetFileNameWithoutExtension(e.Filename);
			var saiFilename = System.IO.Path.Combine(directory, baseName + ".sai");

			// The .sai file must exist for Inspire to read and open
			if (string.IsNullOrEmpty(saiFilename) || !System.IO.File.Exists(saiFilename))
			{
				_logger.Info("OnLoadFromBf File Does Not Exist: " + saiFilename);
				// Let backplane know that file has been opened even though it is invalid.
				_automationComponent.SetLoadFinished();
				return;
			}

			// Remember the file to open and signal FennoVan that the load request was handled
			_pendingInspireFileLoadPath = saiFilename;
			_loadInitiator = LoadInitiatorType.FennoVan;
			_automationComponent.SetLoadFinished();
			return;
		}

		//
		// This is the fundamental file interchange Inspire/FennoVan.  When FennoVan saves
		// its file, Inspire saves a matching .sai file next to it.
		//
		private void OnSaveFromBf(object sender, LanreFen.A2M.API.Interfaces.SaveEventArgs e)
		{
			_logger.Info("OnSaveFromBf Notification from FennoVan: " + e.Filename);

			if (!string.IsNullOrEmpty(e.Filename))
			{
				// Create an Inspire file name .sai analog to e.Filename
				var directory = System.IO.Path.GetDirectoryName(e.Filename);
				var baseName = System.IO.Path.GetFileNameWithoutExtension(e.Filename);
				var saiFilename = System.IO.Path.Combine(directory, baseName + ".sai");

				var save = new SaveProjectFileCommand(_integrator.ActiveFacade, saiFilename, false);
				// This blocks the event handler until the Inspire save finishes, so FennoVan's
				// save notification returns only after the .sai file is written or has failed.
				save.Run().Wait();
				_logger.Info(String.Format("OnSaveFromBf Inspire File Save Status: {0}", save.LastResult));
			}
		}

		// This is FennoVan delivery of Inspire Measurement results
		private void OnMeasurementLines(object sender, LanreFen.A2M.API.Interfaces.MeasurementLinesEventArgs e)
		{
			_integrator.AddLines(e);
		}
		#endregion //IWorkSpaceConnect implementation

		public MetrologyProject FindProject(Guid guid)
		{
			var sguid = guid.ToString();
			// Project ids and the facade serial number are compared as case-insensitive strings.
			// Returns null when no project matches. Projects must be non-null here.
			return _automationComponent.Projects.FirstOrDefault(item =>
			{
				return String.Equals(item.Id.ToString(), sguid, StringComparison.OrdinalIgnoreCase);
			});
		}

		// Add FennoVan MetrologyProject collection new element if it doesn't already exist
		public MetrologyProject AddOrFindProject(Facade facade, string projectName)
		{
			MetrologyProject proj = null;

			Guid idGuid = facade.Building.Root.SerialNumber;
			proj = FindProject(idGuid);

			// Event handlers are attached only when the integrator reports that it created the
			// project, so a reused project does not get duplicate subscriptions. The project is
			// still added to the FennoVan collection in either case.
			if (proj == null)
			{
				bool bCreated;
				proj = _integrator.AddOrGetFennoVanProject(facade, projectName, out bCreated);

				if (bCreated)
				{
					SubscribeToProject(proj);
				}

				_automationComponent.Projects.AddProject(proj);
			}

			return proj;
		}

		public void AddProject(string projectName)
		{
			if (_didConnect)
			{
				AddOrFindProject(_integrator.ActiveFacade as Facade, projectName);
			}
		}

		public void BeginPush()
		{
			// May have gotten here via FennoVan load, reflect Inspire Metrology State
			if (_loadInitiator == LoadInitiatorType.FennoVan)
			{
				SyncMetrologyData();
				return;
			}

			var filename = _integrator.ActiveFacade.FilePath;
			// A facade with no file path sends no load request and does no sync.
			if (!string.IsNullOrEmpty(filename))
			{
				// Reset before the load request so that a Set left over from an earlier load
				// cannot release the WaitOne below early. OnLoadFinished sets this event, and
				// BeginPush blocks on it until FennoVan reports its side of the load.
				_FennoVanLoadFinishedEvent.Reset();
				// Marking the load as Inspire-initiated makes OnCleanUp ignore the cleanup
				// FennoVan raises during this load, and makes OnLoadFinished skip reopening a .sai
				// file. EndPush resets this back to None.
				_loadInitiator = LoadInitiatorType.Inspire;

				// send Inspire file load command to FennoVan
				_automationComponent.SetLoadingStart(filename);

				// block here to wait the FennoVan complete to send metrology data
				_FennoVanLoadFinishedEvent.WaitOne();

				// tell FennoVan file load process is complete
				_automationComponent.SetLoadFinished();

				// now we can sync metrology data
				SyncMetrologyData();
			}
		}

		/// <summary>
		/// Attaches the project's change handlers. Each is detached first, so a project that is
		/// subscribed again gets every handler only once.
		/// </summary>
		private void SubscribeToProject(MetrologyProject project)
		{
			project.PropertyChanged -= Project_OnPropertyChanged;
			project.PropertyChanged += Project_OnPropertyChanged;
			project.Features.OnFeatureRemoved -= Project_OnFeatureRemoved;
			project.Features.OnFeatureRemoved += Project_OnFeatureRemoved;
			project.Features.OnFeatureAdded -= Project_OnFeatureAdded;
			project.Features.OnFeatureAdded += Project_OnFeatureAdded;
		}

		private void SyncMetrologyData()
		{
			var guid = _integrator.ActiveFacade.Building.Root.SerialNumber;
			var sguid = guid.ToString();

			// First, retrieve the MetrologyProject for this loaded file
			// and, if found, load its metrology data to Inspire
			if (_automationComponent.Projects != null)
			{
				foreach (var bfItem in _automationComponent.Projects)
				{
					var bfItemGuid = bfItem.Id.ToString();
					if (String.Equals(sguid, bfItemGuid, StringComparison.OrdinalIgnoreCase))
					{
						_logger.Info("BeginPush Found Existing Project to be merged from FennoVan: " + sguid);

						var bfProject = bfItem;
						_integrator.InjectFennoVanObject(guid, bfProject);

						// True allows the FennoVan instrument to be created if it is missing, so
						// the project's transform always has an alignment to land in.
						UpdateInspireInstrumentTransform(bfProject.Transform, true);
						SubscribeToProject(bfProject);

						// Register the FennoVan Project's
						// MetrologyCadPrimitives and MetrologyFeatures
						_logger.Info("BeginPush Merging Existing Project: " + bfProject.Name);
						foreach (var cad in bfProject.Cads)
						{
							// CAD and feature ids are reparsed as Guids, so each must have a Guid
							// string form, or the constructor throws.
							var cadGuid = new Guid(cad.Id.ToString());
							_integrator.InjectFennoVanObject(cadGuid, cad);
						}
						foreach (var feature in bfProject.Features)
						{
							var featGuid = new Guid(feature.Id.ToString());
							_integrator.InjectFennoVanObject(featGuid, feature);
						}
						// Only the first project whose id matches the root serial number is
						// merged.
						break;
					}
				}
			}
		}

		public void EndPush()
		{
			// Clears the pending load state so the next OnCleanUp and OnLoadFinished act as
			// user-driven again.
			_pendingInspireFileLoadPath = null;
			_loadInitiator = LoadInitiatorType.None;
		}

		public ScanBuffer GetFennoVanScanBuffer()
		{
			return _integrator.IncomingScanBuffer;
		}

		#region FennoVan events
		private void Project_OnFeatureRemoved(object sender, global::LanreFen.FennoVan.Core.Data.BfKey e)
		{
			_logger.Info("Project_OnFeatureRemoved Notification from FennoVan: " + e.ToString());
			// find the matching Toy from FennoVan GUID.  Issue delete command
			var dictionary = _integrator.ActiveFacade.Building.GenerateSerialNumberDictionaryForAllToys();
			// The BfKey must format as a Guid. Features that are not present in the building are
			// ignored.
			var guid = new Guid(e.ToString());
			if (dictionary.ContainsKey(guid))
			{
				var toy = dictionary[guid];
				var name = toy.Name;
				_logger.Info("Project_OnFeatureRemoved Attempting to Delete: " + toy.Name);

				var cubby = toy.GetFirstHolderOfMe();
				var cubList = new List<Cubby>();
				cubList.Add(cubby);
				// Deleting the first holder removes the toy with its cubby. Default lets the
				// user decide, and the wait blocks this handler until the command finishes.
				var delete = new DeleteCommand(_integrator.ActiveFacade, cubList, DeletionMode.Default);
				delete.Run().Wait();
				_logger.Info(String.Format("Project_OnFeatureRemoved Inspire File Delete Toy[{0}] Status: {1}", name, delete.LastResult));
			}
		}
		private async void Project_OnFeatureAdded(object sender, global::LanreFen.A2M.API.Model.MetrologyFeature e)
		{
			_logger.Info("Project_OnFeatureAdded Notification from FennoVan: " + e.ToString());

			if (e != null)
			{
				// handle the facade in a thread-safe manner
				UI.Interfaces.Data.IFacade facade = _integrator.ActiveFacade;

				// the feature id must be a valid GUID
				var featureGuid = new Guid(e.Id.ToString());

				// For now only handle the Nominal portion of the MetrologyFeature
				global::LanreFen.A2M.API.Model.Primitives.MetrologyPrimitive nominal = e.Nominal;

				// Check if it is a MetrologyCircle
				global::LanreFen.A2M.API.Model.Primitives.MetrologyCircle bfNomCircle = nominal as global::LanreFen.A2M.API.Model.Primitives.MetrologyCircle;
				// Each supported nominal type creates an Inspire construction. It then removes the
				// FennoVan feature, because Inspire's own construction is expected to reach
				// FennoVan through OnThingsChangedEvent. Nominals of any other type are ignored.
				if (bfNomCircle != null)
				{
					var createCircleCmd = new CreateConstructionCommand(facade,
						new CircleBehavior(), true, facade.Building.Root, null, false, e.Name, true, true);
					await createCircleCmd.Do();
					var circleGeom = createCircleCmd.FirstNewCubbyCreated.Data as Construction;
					var units = circleGeom.GetMetrologyBuilding().Converter.BuildingUnits;

					CircleToy circToy = new CircleToy();
					circToy.Name = bfNomCircle.Name;
					// FennoVan lengths are converted into the building's length units before they
					// are assigned.
					circToy.Radius = bfNomCircle.Radius.Convert(_integrator.FennoVanUnits.LengthUnits, units.LengthUnits);
					circToy.Transform = _integrator.FennoVanToInspireTransform(bfNomCircle.Transform, units);
					circleGeom.SetNominal(circToy);

					var project = FindProject(_integrator.ActiveFacade.Building.Root.SerialNumber);
					project?.Features.RemoveFeature(e);
					return;
				}

				// Check if it is a MetrologyPlane
				global::LanreFen.A2M.API.Model.Primitives.MetrologyPlane bfNomPlane = nominal as global::LanreFen.A2M.API.Model.Primitives.MetrologyPlane;
				if (bfNomPlane != null)
				{
					var createCircleCmd = new CreateConstructionCommand(facade,
						new PlaneBehavior(), true, facade.Building.Root, null, false, e.Name, true, true);
					await createCircleCmd.Do();
					var planeGeom = createCircleCmd.FirstNewCubbyCreated.Data as Construction;
					var units = planeGeom.GetMetrologyBuilding().Converter.BuildingUnits;

					PlaneToy planeToy = new PlaneToy();
					planeToy.Name = bfNomPlane.Name;
					var nvectorList = new List<GARSALIA.Core.NVector>();
					foreach (var bfPoint in bfNomPlane.Points)
					{
						double x = bfPoint.X.Convert(_integrator.FennoVanUnits.LengthUnits, units.LengthUnits);
						double y = bfPoint.Y.Convert(_integrator.FennoVanUnits.LengthUnits, units.LengthUnits);
						double z = bfPoint.Z.Convert(_integrator.FennoVanUnits.LengthUnits, units.LengthUnits);
						GARSALIA.Core.NVector v = new GARSALIA.Core.NVector(x, y, z);
						nvectorList.Add(v);
					}
					planeToy.BoundedPlaneGeom.SetBoundingPoints(nvectorList, false);
					planeToy.Transform = _integrator.FennoVanToInspireTransform(bfNomPlane.Transform, units);
					planeGeom.SetNominal(planeToy);

					var project = FindProject(_integrator.ActiveFacade.Building.Root.SerialNumber);
					project?.Features.RemoveFeature(e);
					return;
				}

				// Check if it is a MetrologySlot
				global::LanreFen.A2M.API.Model.Primitives.MetrologySlot bfNomSlot = nominal as global::LanreFen.A2M.API.Model.Primitives.MetrologySlot;
				if (bfNomSlot != null)
				{
					var createCircleCmd = new CreateConstructionCommand(facade,
						new SlotBehavior(), true, facade.Building.Root, null, false, e.Name, true, true);
					await createCircleCmd.Do();
					var slotGeom = createCircleCmd.FirstNewCubbyCreated.Data as Construction;
					var units = slotGeom.GetMetrologyBuilding().Converter.BuildingUnits;

					SlotToy slotToy = new SlotToy();
					slotToy.Name = bfNomSlot.Name;
					slotToy.Length = bfNomSlot.Length.Convert(_integrator.FennoVanUnits.LengthUnits, units.LengthUnits);
					slotToy.SlotGeom.Width = bfNomSlot.Width.Convert(_integrator.FennoVanUnits.LengthUnits, units.LengthUnits);
					// Arc maps to Square. Every other slot type maps to Round.
					slotToy.SlotGeom.SlotType = (bfNomSlot.Type == global::FennoVan.Core.Data.Primitives.SlotType.Arc) ?
						GARSALIA.Geometry.Slot.TypeOfSlot.Square : GARSALIA.Geometry.Slot.TypeOfSlot.Round;
					slotToy.Transform = _integrator.FennoVanToInspireTransform(bfNomSlot.Transform, units);
					slotGeom.SetNominal(slotToy);

					var project = FindProject(_integrator.ActiveFacade.Building.Root.SerialNumber);
					project?.Features.RemoveFeature(e);
					return;
				}
			}
		}

		// This is the metrology project transform used to locate the instrument relative to the part
		// Converted into InspireInstrument->Alignment->GeomTransform
		private void Project_OnPropertyChanged(object sender, LanreFen.A2M.API.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Transform")
			{
				// Assumes NewValue is a Transform. A null cast would throw in the log call below.
				var bfTransform = e.NewValue as global::LanreFen.FennoVan.Core.Math.Transform;
				UpdateInspireInstrumentTransform(bfTransform, true);

				_logger.Info(String.Format("FennoVan Project OnPropertyChangedProject for {0} (X,Y,Z):({1}, {2}, {3}) (Rx,Ry,Rz):({4}, {5}, {6})",
					e.PropertyName, bfTransform.X, bfTransform.Y, bfTransform.Z, bfTransform.Rx, bfTransform.Ry, bfTransform.Rz));
			}
		}

		// This changes the InspireInstrument->Alignment->GeomTransform
		private void UpdateInspireInstrumentTransform(global::LanreFen.FennoVan.Core.Math.Transform bfTransform, bool bCreateInstIfNeeded)
		{
			if (bCreateInstIfNeeded)
			{
				_integrator.CheckOrAddFennoVanInstrument();
			}

			// Adjust Alignment transform
			var inst = _integrator.GetFennoVanInstrument();
			if (inst != null)
			{
				GARSALIA.Core.NTransform xform = new GARSALIA.Core.NTransform();
				double[] fXform = bfTransform.ColMajorArrayDoublePrecision();
				xform.SetFromColMajorArray(fXform);
				// Convert's result is inverted before it is applied, so FennoVan's project
				// transform becomes the instrument transform in the opposite direction.
				// OnThingsChangedEvent inverts it again on the way back.
				var convertUnits = !xform.Convert(_integrator.FennoVanUnits, _integrator.ActiveFacade.Building.Converter.BuildingUnits);
				inst.InstTrans = convertUnits.ToScalingTransform();
				inst.OnThingChanged();

				// Requests a dirt sweep so the building takes up the changed instrument transform.
				_integrator.ActiveFacade.RequestDirtSweep();
			}
		}


		// Handle Toy removed from FennoVan active heap
		public void RemoveToy(Toy removedToy)
		{
			MetrologyItem bfItem = null;
			// Only toys that have a mapped FennoVan object are removed. The object is removed from
			// the features or the CAD list according to its runtime type.
			if (_integrator.RemoveFennoVanObject(removedToy.SerialNumber, out bfItem))
			{
				var guid = _integrator.ActiveFacade.Building.Root.SerialNumber;
				var project = FindProject(guid);

				var bfFeature = bfItem as global::LanreFen.A2M.API.Model.MetrologyFeature;
				if (bfFeature != null)
				{
					if (project != null)
					{
						project.Features.RemoveFeature(bfFeature);
					}
				}
				else
				{
					var bfCad = bfItem as global::LanreFen.A2M.API.Model.Primitives.MetrologyCadPrimitive;
					if (bfCad != null)
					{
						project?.Cads.RemoveCad(bfCad);
					}
				}

			}
		}

		// Add a CADToy to FennoVan - if it doesn't already exist
		public void AddCad(CADToy cadToy)
		{
			// check on connection and project existence
			if (!_didConnect || _automationComponent.Projects == null)
			{
				return;
			}

			var bfItem = _integrator.AddOrGetFennoVanCAD(cadToy);

			// transforms from Inspire to FennoVan differ in coordinate systems
			var nTransInspire = cadToy.Transform;
			var bfTransform = _integrator.InspireToFennoVanTransform(nTransInspire, cadToy.GetBuildingUnits());
			bfItem.Transform = bfTransform;

			var guid = _integrator.ActiveFacade.Building.Root.SerialNumber;
			var project = FindProject(guid);

			// Reference comparison keeps the same FennoVan object from being added twice. With no
			// project, nothing is added, but the transform is still updated.
			if (project?.Cads.FirstOrDefault(item => item == bfItem) == null)
			{
				project?.Cads.AddCad(bfItem);
			}
		}

		// Add the GeometryConstruction to FennoVan - if it doesn't already exist
		public void AddFeature(GeometryConstruction geom)
		{
			// check on connection and project existence
			if (!_didConnect || _automationComponent.Projects == null)
			{
				return;
			}

			// Associate the GeometryConstruction with a MetrologyFeature
			var bfItem = _integrator.AddOrUpdateFennoVanGeometryConstruction(geom);
			if (bfItem != null)
			{
				var guid = _integrator.ActiveFacade.Building.Root.SerialNumber;
				var project = FindProject(guid);

				if (project?.Features.FirstOrDefault(item => item == bfItem) == null)
				{
					project?.Features.AddFeature(bfItem);
				}
			}
		}

		public void AddFennoVanInstrument()
		{
			_integrator.CheckOrAddFennoVanInstrument();
		}

		public async void ConstructionToleranceChanged(GeometryConstruction geom)
		{
			if (_didConnect)
			{
				_logger.Info("ConstructionToleranceChanged for GeometryConstruction " + geom.Name);
				// The integrator update runs on a thread-pool thread. Exceptions surface in the
				// async void method.
				await Task.Run(async () => {
					var bfItem = _integrator.AddOrUpdateFennoVanGeometryConstruction(geom);
					if (bfItem != null)
					{
						var guid = _integrator.ActiveFacade.Building.Root.SerialNumber;
						var project = FindProject(guid);

						if (project?.Features.FirstOrDefault(item => item == bfItem) == null)
						{
							project?.Features.AddFeature(bfItem);
						}
					}
				});
			}
		}

		protected void OnThingsChangedEvent(ThingsChangedPayload payload)
		{
			if (!_didConnect || _automationComponent.Projects == null)
			{
				return;
			}

			foreach (var notification in payload.Notifications)
			{
				// If any GeometryConstruction entities have computed they need to avail collection to FennoVan
				var computationsFinished = notification as BuildingComputationsFinished;
				if (computationsFinished != null)
				{
					foreach (var item in computationsFinished.thingsThatComputed)
					{
						// should only be a GeometryConstruction despite the collection object type
						var construction = item as GeometryConstruction;
						if (construction != null)
						{
							_logger.Info("OnThingsChangedEvent for GeometryConstruction " + construction.Name);
							var bfItem = _integrator.AddOrUpdateFennoVanGeometryConstruction(construction);
							if (bfItem != null)
							{
								// Create 1 and only Metrology Project
								var filePath = "Inspire Test Project";
								var project = AddOrFindProject(_integrator.ActiveFacade as Facade, filePath);
								if (project?.Features.FirstOrDefault(i => i == bfItem) == null)
								{
									project?.Features.AddFeature(bfItem);
								}
							}
						}
						else
						{
							// If this is an Alignment of the FennoVan instrument
							// then set its transform as the Project transform
							var align = item as Alignment;
							if (align != null)
							{
								if (_integrator.IsAlignmentInstrumentFennoVan(align))
								{
									var inst = align.GetInstrument();
									// Only an instrument that has been aligned pushes its
									// transform. Its inverse, without scaling, is converted into
									// FennoVan units before it is assigned.
									if (inst.HasBeenAligned)
									{
										var guid = _integrator.ActiveFacade.Building.Root.SerialNumber;
										var project = FindProject(guid);
										if (project != null)
										{
											_logger.Debug("OnThingsChangedEvent Alignment " + align.Name + " updating FennoVan Project Transform");
											var inspTrans = !inst.InstTrans.ToNonScalingTransform();
											var convertUnits = inspTrans.Convert(_integrator.ActiveFacade.Building.Converter.BuildingUnits,
												_integrator.FennoVanUnits);
											// we take the instrument transform and set the Project transform
											var bfTrans = global::LanreFen.FennoVan.Core.Math.Transform.CreateFromColumnMajorArray(convertUnits.GetAsColMajorArray());
											project.Transform = bfTrans;
										}
									}
								}
							}
						}
					}

					// Each notification is handled by the first type that matches it.
					continue;
				}

				var thingChanged = notification as BuildingOnThingChangedCalled;
				if (thingChanged != null)
				{
					var ctoy = thingChanged.thingInOnThingChanged as CADToy;
					if (ctoy != null)
					{
						// Create 1 and only Metrology Project
						var filePath = "Inspire Test Project";
						AddOrFindProject(_integrator.ActiveFacade as Facade, filePath);
						AddCad(ctoy);
					}
					continue;
				}

				var toyDetached = notification as BuildingToyDetachedFromCubby;
				if (toyDetached != null)
				{
					_logger.Debug("OnThingsChangedEvent BuildingToyDetachedFromCubby");
					// first notification is that a toy is detached from a Cubby
					var removedToy = toyDetached.detachedToy;
					RemoveToy(removedToy);
				}
			}
		}

		public async Task OnFacadeWillDieEvent(object param)
		{
			var facade = param as Facade;
			if (facade != null)
			{
				// The integrator's mapped objects are cleared before the dying facade's FennoVan
				// project is removed.
				_integrator.CleanUp();

				var guid = facade.Building.Root.SerialNumber;
				var project = FindProject(guid);
				if (project != null)
				{
					_automationComponent?.Projects.RemoveProject(project);
				}
			}
		}
		#endregion

		private enum LoadInitiatorType
		{
			None,       // there is no pending load occurring
			FennoVan,   // the load was initiated by FennoVan
			Inspire     // the load was initiated by Inspire
		}
	}
}
