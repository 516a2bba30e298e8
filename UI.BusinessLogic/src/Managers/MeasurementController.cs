/*
 * Places incoming probe points and scanned clouds into the metrology model: it chooses or creates
 * the measurement target feature, picks a unique name for each measurement, and returns the parent
 * toy it goes under. A measurement session starts when the nested accumulator is created, in
 * OnBeginProbeScan, GetMeasuredCloudPlacement or, as a fallback, GetMeasuredPointPlacement.
 * Commands and cubbies created while the session is open are collected there, and when it ends
 * they are bundled into one MeasurementAutoAddedCommand and run. Calls follow the order
 * Get…Placement, then On…Placed, and the placed call needs the accumulator that the placement call
 * made sure of. During probe updates the controller may also jump to the nearest target, choose a
 * projection-plane action for the instrument's delete button, and trigger guided measurements. The
 * target's parent, count limit, names in use and measurement count are cached lazily and cleared
 * when the target or its container contents change.
 */
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Licensing;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Managers
{
	public class MeasurementController : MeasurementManager, IMeasurementController, IHaveProjectionSettings
	{
		/// <summary>
		/// Restart name used when the measurement target is a CloudBundle; every other target
		/// restarts at FirstPointName.
		/// </summary>
		private static readonly string FirstScanPassName = UI.Localization.Strings.Pass1;
		/// <summary>
		/// Default restart name for points; in quick comparison mode every point gets this name, as
		/// the only point of its new feature.
		/// </summary>
		private const string FirstPointName = "P1";
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(MeasurementController));

		/// <summary>
		/// Lets MeasurementParent cache a null result: a null wrapper means "not computed yet",
		/// while a wrapper holding null means "computed, and there is no parent".
		/// </summary>
		private class Wrapper<T>
		{
			public readonly T _thing;
			public Wrapper(T thing) => _thing = thing;
		}

		/// <summary>
		/// Gathers everything one measurement session creates so it can become a single command.
		/// The constructor snapshots the projection plane, next feature and point names, active
		/// play toy and measurement target; FinishMeasurementSession takes the same values again,
		/// so the command carries both the starting and the ending state.
		/// </summary>
		private class MeasurementAccumulator
		{
			private readonly MeasurementController _owningController;
			private readonly ConstructionHelper<PlaneToy> _startingProjectionPlane;
			private readonly string _startingFeatureName;
			private readonly string _startingPointName;
			private readonly IMeasurementTarget _startingMeasurementTarget;
			private readonly PlayToy _startingPlayToy;
			/// <summary>
			/// Commands recorded here have already been queued for execution by AddAndDoCommand;
			/// the final command receives this list together with the cubbies.
			/// </summary>
			private readonly List<ICommandBase> _commands = new List<ICommandBase>();
			private readonly List<Cubby> _createdCubbies = new List<Cubby>();

			public MeasurementAccumulator(MeasurementController owningController)
			{
				_owningController = owningController;
				_startingProjectionPlane = new ConstructionHelper<PlaneToy>(_owningController.ProjectionSettings.ProjectionPlane);
				_startingFeatureName = _owningController.NextFeatureName;
				_startingPointName = _owningController.NextMeasurementName;
				_startingPlayToy = _owningController._instVm.Facade.PlayToysManager.ActivePlayToy;
				_startingMeasurementTarget = _owningController._measurementTarget;
			}

			public ICommandBase FinishMeasurementSession()
			{
				// When no command and no cubby was recorded, this returns null, and
				// EndMeasurementSession then runs nothing.
				if (!_commands.Any() && !_createdCubbies.Any()) return null;
				IFacade facade = _owningController._facade;
				string description = UI.Localization.Strings.Measurement;
				ConstructionHelper<PlaneToy> endingProjectionPlane = new ConstructionHelper<PlaneToy>(_owningController.ProjectionSettings.ProjectionPlane);
				string endingFeatureName = _owningController.NextFeatureName;
				string endingPointName = _owningController.NextMeasurementName;
				IMeasurementTarget endingMeasurementTarget = _owningController._measurementTarget;
				PlayToy endingPlayToy = facade.PlayToysManager.ActivePlayToy;
				return new MeasurementAutoAddedCommand(facade, _owningController._instVm.Toy, _commands, _createdCubbies,
					_startingFeatureName, endingFeatureName,
					_startingPointName, endingPointName,
					_startingMeasurementTarget, endingMeasurementTarget,
					_startingProjectionPlane, endingProjectionPlane,
					_startingPlayToy, endingPlayToy)
				{
					Description = description
				};
			}

			/// <summary>
			/// Records the command for the session and hands it to the live instrument's packet
			/// queue, which executes it; this method does not execute it itself.
			/// </summary>
			public void AddAndDoCommand(ICommandBase cmd)
			{
				_commands.Add(cmd);
				_owningController._instVm.LiveInstrument.EnqueueNewPacket(new InstPakCommandForDoExecution { command = cmd });
			}

			public void AddCreatedCubby(Cubby cubby)
			{
				_createdCubbies.Add(cubby);
			}
		}

		/// <summary>
		/// Name the next measured point will get; GetMeasuredPointPlacement moves it past names
		/// already used under the current parent.
		/// </summary>
		public string NextMeasurementName { get; set; } = FirstPointName;
		public MeasurementController(IInstrumentToyViewModel instVm) : base(instVm.Facade)
		{ _instVm = instVm; }

		private Wrapper<Toy> _wrapperForMeasurementParent;
		/// <summary>
		/// Looks up the view model of the current target; "as" yields null when that view model
		/// does not implement IMeasurementTargetViewModel.
		/// </summary>
		public IMeasurementTargetViewModel MeasurementTargetViewModel => _facade.ViewModelForToy((Toy)_measurementTarget) as IMeasurementTargetViewModel;
		/// <summary>
		/// Toy under which new measurements are placed, obtained from the target's
		/// GetMeasurementTarget and cached until ClearCache; a null target caches a null parent.
		/// </summary>
		private Toy MeasurementParent
		{
			get
			{
				if (_wrapperForMeasurementParent is null)
				{
					//This is only threadsafe because the setter is; the check above isn't, but should result in identical values if two threads end up here at the same time.
					var wrapper = new Wrapper<Toy>(_measurementTarget?.GetMeasurementTarget());
					// Publishes the freshly built wrapper atomically, so readers see either null
					// or a complete wrapper.
					System.Threading.Interlocked.Exchange(ref _wrapperForMeasurementParent, wrapper);
				}
				return _wrapperForMeasurementParent._thing;
			}
		}

		/// <summary>
		/// Boxed int, so that null can mean "not computed yet"; ClearCache and
		/// OnMeasurementLimitChanged reset it.
		/// </summary>
		private object _measurementTargetCountLimit;
		/// <summary>
		/// Maximum number of measurements for the current target, where 0 means unlimited. The
		/// target's view model is asked first. Without one, a GeometryConstruction target falls
		/// back to the application settings entry for its behavior type, and a missing entry gives
		/// 0. For example, a view model reporting 4 makes XofNCount show the count against 4, and
		/// OnMeasuredPointPlaced advances the play list when the fourth point lands.
		/// </summary>
		private int MeasurementTargetCountLimit
		{
			get
			{
				if (_measurementTargetCountLimit is null)
				{
					int countMax = 0;
					IMeasurementTarget tgt = _measurementTarget;
					IMeasurementTargetViewModel vm = (IMeasurementTargetViewModel)_facade.ViewModelForToy((Toy)tgt); //try for vm first
					if (vm is null && tgt is GeometryConstruction gcon)
					{
						ConstructionBehavior behavior = gcon.Behavior;
						// TryGetValue leaves mcs null when the behavior type has no entry, and the
						// ?? below turns that into 0.
						OverwriteSettingsProfile<ApplicationSettings>.Instance.MeasurementCountLimits.Settings.TryGetValue(behavior.GetType(), out MeasurementCountSetting mcs);
						countMax = mcs?.MeasurementLimit ?? 0;
					}
					else if (vm != null)
					{
						countMax = vm.MeasurementLimit;
					}
					//else countMax = 0 by default (infinite)
					//This is only threadsafe because the setter is; the check above isn't, but should result in identical values if two threads end up here at the same time.
					System.Threading.Interlocked.Exchange(ref _measurementTargetCountLimit, countMax);
				}
				return (int)_measurementTargetCountLimit;
			}
		}

		/// <summary>
		/// Upper-cased names of the parent's direct children, used for case-insensitive uniqueness
		/// checks; built lazily and reset by ClearParentContainerCache.
		/// </summary>
		private GarsaliaThreadSafeHashSet<string> _currentTargetMeasurementNamesInUse;
		private GarsaliaThreadSafeHashSet<string> CurrentTargetMeasurementNamesInUse
		{
			get
			{
				if (_currentTargetMeasurementNamesInUse is null)
				{
					GarsaliaThreadSafeHashSet<string> result = new GarsaliaThreadSafeHashSet<string>();
					// The upper-casing here is what makes "p2" and "P2" collide. With a null
					// MeasurementParent the set stays empty.
					IEnumerable<string> names = MeasurementParent?.GetDirectChildToys().Select(t => t.Name.ToUpper());
					//Union adds all of these names at once.
					if (names != null)
					{
						result.UnionWith(names);
					}
					//This is only threadsafe because the setter is; the check above isn't, but should result in identical values if two threads end up here at the same time.
					System.Threading.Interlocked.Exchange(ref _currentTargetMeasurementNamesInUse, result);
				}
				return _currentTargetMeasurementNamesInUse;
			}
		}

		/// <summary>
		/// Boxed ulong holding the cached measurement count of the current target; null means it is
		/// read again from the target.
		/// </summary>
		private object _currentMeasurementCount;
		
		/// <summary>
		/// Behavior that UseStickyFeatures reuses for new features; it starts as an
		/// AutoFeatureBehavior.
		/// </summary>
		private object _lastStickyThing = new AutoFeatureBehavior();

		/// <summary>
		/// The count is read from the target once, with no target counting as 0, and then advanced
		/// locally by the placement methods until ClearParentContainerCache drops it and it is read
		/// again.
		/// </summary>
		private ulong CurrentMeasurementCount
		{
			get
			{
				if (_currentMeasurementCount is null)
				{
					//This is only threadsafe because the setter is; the check above isn't, but should result in identical values if two threads end up here at the same time.
					ulong result = (ulong)(_measurementTarget?.GetMeasurementCount() ?? 0);
					System.Threading.Interlocked.Exchange(ref _currentMeasurementCount, result);
				}
				return (ulong)_currentMeasurementCount;
			}
		}
		
		/// <summary>
		/// Created lazily with a capacity of 1000; OnInstrumentDisconnected and UpdateForNewTarget
		/// set it to null, so the next access starts an empty history.
		/// </summary>
		public DropOutStack<Toy> MeasurementHistory => _measurementHistory ?? (_measurementHistory = new DropOutStack<Toy>(1000));
		DropOutStack<Toy> _measurementHistory;

		/// <summary>
		/// When on, CheckAutoMeasTarget moves to the closest target on each qualifying probe
		/// update, and OnMeasuredPointPlaced does not advance the play list.
		/// </summary>
		public bool AutoMeasurementTargetEnabled
		{
			get => _autoMeasurementTargetEnabled;
			set
			{
				if (value == _autoMeasurementTargetEnabled) return;
				_autoMeasurementTargetEnabled = value; RaisePropertyChanged();
			}
		}
		private readonly IInstrumentToyViewModel _instVm;
		private MeasurementAccumulator _measurementAccumulator;
		/// <summary>
		/// True only while an accumulator made by GetMeasuredPointPlacement, with no preceding
		/// begin-scan call, is open; DiscardTemporaryAccumulatorIfApplicable then ends that session
		/// after the single point.
		/// </summary>
		private bool _isTemporaryAccumulator = false;
		/// <summary>
		/// Set when a point is placed and cleared on every target change; FinishCurrentFeature
		/// promotes a measured plane only when it is true.
		/// </summary>
		private bool _isMeasuringThisFeature;
		private IMeasurementTarget _measurementTarget;
		/// <summary>
		/// Replaced as a whole object by OnOffsetsChanged, so readers never see the planar offset
		/// of one update paired with the radial offset of another.
		/// </summary>
		private TargetOffsets _targetOffsets;
		private bool _autoMeasurementTargetEnabled = false;

		public override bool HasStickyFeatures => true;

		private bool _useStickyFeatures;
		/// <summary>
		/// When on, MakeNewFeatureAndSetAsMeasurementTarget builds features of the type held in
		/// LastStickyThing instead of a new AutoFeatureBehavior.
		/// </summary>
		public bool UseStickyFeatures
		{
			get => _useStickyFeatures;
			set
			{
				if (value == _useStickyFeatures) return;
				_useStickyFeatures = value; RaisePropertyChanged();
			}
		}

		/// <summary>
		/// The setter stores a new instance of the value's type rather than the value itself,
		/// copying only DesiredConstructionMethod for point behaviors. The value must be non-null
		/// and its type must have a parameterless constructor.
		/// </summary>
		public object LastStickyThing
		{
			get => _lastStickyThing;
			set
			{
				_lastStickyThing = Activator.CreateInstance(value.GetType());
				if (_lastStickyThing is PointBehavior ptBehavior)
				{
					ptBehavior.DesiredConstructionMethod = ((PointBehavior)value).DesiredConstructionMethod;
				}
			}
		}

		private bool _autoFeatureJumpEnabled;
		/// <summary>
		/// When on, a point lying farther than AutoFeatureJumpTolerance from the current target
		/// starts a new feature instead of joining it.
		/// </summary>
		public bool AutoFeatureJumpEnabled
		{
			get => _autoFeatureJumpEnabled;
			set
			{
				if (value == _autoFeatureJumpEnabled) return;
				_autoFeatureJumpEnabled = value; RaisePropertyChanged();
			}
		}

		private bool _nextPointNameControlIsEnabled;
		public bool NextPointNameControlIsEnabled
		{
			get => _nextPointNameControlIsEnabled;
			set
			{
				if (value == _nextPointNameControlIsEnabled) return;
				_nextPointNameControlIsEnabled = value;
				// Turning user control off discards any typed name, so the next point name
				// restarts at the default and moves past names already in use.
				if (!value) EnsureUniqueMeasurementName();
				_facade.RequestRefresh(NextMeasurementNameDisplay);
				RaisePropertyChanged();
			}
		}

		public IMeasurementTarget MeasurementTarget => _measurementTarget;

		/// <summary>
		/// Reuses the base display, created once, and attaches a handler so that user edits become
		/// SetNextFeatureNameCommand instances.
		/// </summary>
		public override ITextValue NextFeatureNameDisplay
		{
			get
			{
				if (_nextFeatureNameDisplay is null)
				{
					_nextFeatureNameDisplay = base.NextFeatureNameDisplay;
					_nextFeatureNameDisplay.OnUserChanged = () => new SetNextFeatureNameCommand(_facade, _instVm.Toy, _nextFeatureNameDisplay.BuildingValue);
				}
				return _nextFeatureNameDisplay;
			}
		}

		[Refreshable]
		public ITextValue NextMeasurementNameDisplay
		{
			get
			{
				if (_nextMeasurementNameDisplay is null)
				{
					_nextMeasurementNameDisplay = new TextValue(() => _instVm.Facade, () => UI.Localization.Strings.Next_Point_Name, isReadOnly: false)
					{
						DataSource = () => NextMeasurementName,
						ValidChange = (string proposedName) =>
						{
							// Checks run in order: general name rules first, then no target means
							// any valid name is accepted, then a case-insensitive clash with the
							// target's measured toys. For example, "p3" is rejected when "P3" has
							// already been measured.
							var commandValidity = RenameToyUserAction.IsValidName(proposedName);
							if (commandValidity != null) return commandValidity;
							var meas = _measurementTarget;
							if (meas == null) return null;
							// Compares against GetMeasuredToys of the target, not against the
							// cached CurrentTargetMeasurementNamesInUse set.
							bool alreadyUsed = meas.GetMeasuredToys().Any(msmt => string.Equals(msmt.Name, proposedName, StringComparison.OrdinalIgnoreCase));
							if (alreadyUsed) return UI.Localization.Strings.Point_name_already_in_use_;
							return null;
						},
						OnUserChanged = () => new SetNextMeasurementNameCommand(_facade, _instVm.Toy, _nextMeasurementNameDisplay.BuildingValue)
					};
				}
				return _nextMeasurementNameDisplay;
			}
		}
		private TextValue _nextMeasurementNameDisplay;

		/// <summary>
		/// Builds a controller for another instrument with the same settings, target, offsets,
		/// names and projection settings. The accumulator, caches, history and
		/// _isMeasuringThisFeature are not copied, so they start fresh on the new controller. The
		/// nested ProjectionSettings initializer sets properties on the new controller's own
		/// settings object.
		/// </summary>
		public IMeasurementController GetCopyForInstrument(IInstrumentToyViewModel newInst)
		{
			MeasurementController newVm = new MeasurementController(newInst)
			{
				_nextFeatureNameControlIsEnabled = _nextFeatureNameControlIsEnabled,
				//Both the controller and its target's ToyVm are just a reference, no update necessary.
				_measurementTarget = _measurementTarget,
				_targetOffsets = _targetOffsets,
				_autoMeasurementTargetEnabled = _autoMeasurementTargetEnabled,
				_useStickyFeatures = _useStickyFeatures,
				_lastStickyThing = _lastStickyThing,
				_autoFeatureJumpEnabled = _autoFeatureJumpEnabled,
				_nextPointNameControlIsEnabled = _nextPointNameControlIsEnabled,
				NextMeasurementName = NextMeasurementName,
				_canChangeFeatureType = _canChangeFeatureType,
				PlaneProbeAction = PlaneProbeAction,
				PlaneForProbeAction = PlaneForProbeAction,
				ProjectionSettings =
				{
					ProjectionPlane = _projectionSettings.ProjectionPlane,
					SelectedProjectionMode = _projectionSettings.SelectedProjectionMode,
				}
			};
			return newVm;
		}

		/// <summary>
		/// Starts a session. A repeated call without a matching end is logged, and the existing
		/// accumulator is kept, so both scans end up in one session.
		/// </summary>
		public void OnBeginProbeScan()
		{
			if (_measurementAccumulator is null)
			{
				_measurementAccumulator = new MeasurementAccumulator(owningController: this);
			}
			else
			{
				logger.Error("Received an OnBeginProbeScan() call with a non-null accumulator. This indicates a ProbingStarted/Ended packet problem.");
			}
		}
		
		/// <summary>
		/// Ends the session started by OnBeginProbeScan; with no accumulator it only logs.
		/// </summary>
		public void OnEndProbeScan()
		{
			if (_measurementAccumulator is null)
			{
				logger.Error("Received an OnEndProbeScan() call with a null accumulator. This indicates a ProbingStarted/Ended packet problem.");
			}
			else
			{
				EndMeasurementSession();
			}
		}

		/// <summary>
		/// Drops the cached limit when tgt is the current target or the construction that owns the
		/// current InputBucket target. XofNCount is notified in every case.
		/// </summary>
		public void OnMeasurementLimitChanged(IMeasurementTarget tgt)
		{
			if (ReferenceEquals(_measurementTarget, tgt) || (_measurementTarget is InputBucket targetInputBucket && ReferenceEquals(targetInputBucket.GetParent(), tgt)))
			{
				_measurementTargetCountLimit = null;
			}
			RaisePropertyChanged(nameof(XofNCount));
		}

		/// <summary>
		/// Builds a new offsets object and swaps it in atomically; GetMeasuredPointTargetOffsets
		/// returns whichever complete object is current.
		/// </summary>
		public void OnOffsetsChanged(double planarOffset, double radialOffset)
		{
			var offsets = new TargetOffsets { Offset = planarOffset, OffsetRadial = radialOffset };
			System.Threading.Interlocked.Exchange(ref _targetOffsets, offsets);
		}

		/// <summary>
		/// Requires a non-null accumulator, which both callers provide. The accumulator is cleared
		/// before the command runs, so the next begin-scan call starts a new session.
		/// </summary>
		private void EndMeasurementSession()
		{
			ICommandBase autoCommand = _measurementAccumulator.FinishMeasurementSession();
			_measurementAccumulator = null;
			if (autoCommand != null)
			{
				_facade.CommandRunner.Run(autoCommand);
			}
		}

		public TargetOffsets GetMeasuredPointTargetOffsets() => _targetOffsets;

		/// <summary>
		/// Outside probe mode, without a position, or when the instrument is not ready, any pending
		/// plane action is cleared. Otherwise the auto-target check is awaited first, so the
		/// proximity check and the guidance trigger see the possibly new target. Completion is
		/// reported in both branches. The cast requires the concrete InstrumentToyViewModel.
		/// </summary>
		public async Task OnProbeUpdate()
		{
			if (_instVm.Toy.LastPositionUpdate == null || !_instVm.LiveInstrument.ReadyToMeasure || ((InstrumentToyViewModel)_instVm).LiveInstrumentVM.MeasureMode != InstrumentMeasurementType.Probe)
			{
				SetPlaneProbeAction(ProjectionPlaneProbeAction.None, null);
			}
			else
			{
				await CheckAutoMeasTarget();
				UpdateProjectionPlaneProximityCapability();
				TriggerMeasurementIfWithinGuideEnvelope();
			}
			//Note that the complexity of evaluating potential behaviors given sticky features should be done
			//after their wrapup. Any changes should be detected by the restart conditions for MeasurementProbing (DeviceState change.)
			_instVm.LiveInstrument.OnProbeUpdateProcessingCompleted();
		}

		public PlaneToy PlaneForProbeAction { get; private set; }

		public ProjectionPlaneProbeAction PlaneProbeAction { get; private set; }

		/// <summary>
		/// Moves the graphical highlight from the old plane to the new one, requesting a redraw of
		/// each. One PlaneProbeAction notification covers a change of either the plane or the
		/// action.
		/// </summary>
		private void SetPlaneProbeAction(ProjectionPlaneProbeAction probeAction, PlaneToy plane)
		{
			bool changed = false;
			if (!ReferenceEquals(plane, PlaneForProbeAction))
			{
				changed = true;
				IToyViewModel oldvm = _facade.ViewModelForToy(PlaneForProbeAction);
				if (oldvm != null)
				{
					oldvm.IsGraphicallyHighlighted = false;
					_facade.RequestGraphicsUpdateForObjects(oldvm.Yield());
				}
				PlaneForProbeAction = plane;
				IToyViewModel newvm = _facade.ViewModelForToy(plane);
				if (newvm != null)
				{
					newvm.IsGraphicallyHighlighted = true;
					_facade.RequestGraphicsUpdateForObjects(newvm.Yield());
				}
			}
			if (PlaneProbeAction != probeAction)
			{
				PlaneProbeAction = probeAction;
				changed = true;
			}
			if (changed)
			{
				RaisePropertyChanged(nameof(PlaneProbeAction));
			}
		}

		/// <summary>
		/// Collects valid planes onto which the probe projects within bounds and lies within 0.1 m
		/// once the probe offset is compensated. No target, or a construction that is not
		/// single-input-planable, gives "remove" when the current projection plane is nearby and
		/// otherwise "add". A planable construction gives "edit" when its own input plane is
		/// nearby, and otherwise "add additional". A target that is not a Construction leaves the
		/// previous action unchanged.
		/// </summary>
		public void UpdateProjectionPlaneProximityCapability()
		{
			var pt = _instVm.Toy.LastPositionUpdate;
			if (pt == null)
			{
				SetPlaneProbeAction(ProjectionPlaneProbeAction.None, null);
				return;
			}
			List<PlaneToy> planesInBuilding = _facade.Building.Root.GetSpecificDescendentToys<PlaneToy>();
			List<PlaneToy> planesInProximity = new List<PlaneToy>();
			foreach (var plane in planesInBuilding)
			{
				if (!plane.Valid)
				{
					continue;
				}
				var ss = plane.ProjectPointBounded(pt.Point);
				if (ss?.point == null)
				{
					continue;
				}
				const double distanceThresholdInMeters = 0.1;
				// Absolute value, so the probe counts as near on either side: a compensated
				// distance of -0.05 m qualifies, while 0.12 m does not.
				double distance = Math.Abs(ProbeOffsetHelper.GetDistanceCompensatedForProbe(
					new ProbeOffsetCompensationInput
					{
						projectionResults = ss,
						probeCenter = pt.Point,
						probeOffset = pt.GetTargetOffset()
					}));
				if (distance < distanceThresholdInMeters)
				{
					planesInProximity.Add(plane);
				}
			}
			if (!planesInProximity.Any())
			{
				SetPlaneProbeAction(ProjectionPlaneProbeAction.None, null);
				return;
			}
			IMeasurementTarget curMsmtTarget = MeasurementTarget;
			if (curMsmtTarget == null)
			{
				if (planesInProximity.Contains(this.ProjectionSettings.ProjectionPlane)) //No measurement target, but already projecting onto this plane
				{
					SetPlaneProbeAction(ProjectionPlaneProbeAction.RemoveProjectionPlane, this.ProjectionSettings.ProjectionPlane);
				}
				else
				{
					SetPlaneProbeAction(ProjectionPlaneProbeAction.AddNewPlaneConstruction, GetPreferredPlaneForProbeAction(planesInProximity));
				}
			}
			else if (curMsmtTarget is Construction cbase)
			{
				if (cbase.Behavior is ISingleInputPlanable) //The planar target feature, used like Geometry>Planar.
				{
					PlaneToy targetPlane = cbase.GetSingleInputPlaneToy();
					if (targetPlane != null && planesInProximity.Contains(targetPlane))
					{
						SetPlaneProbeAction(ProjectionPlaneProbeAction.EditPlaneConstruction, targetPlane);
					}
					else
					{
						var newPlane = GetPreferredPlaneForProbeAction(planesInProximity);
						//No action if the preferred plane belongs to the construction being measured.
						if (newPlane.GetMyConstruction() == MeasurementTarget)
						{
							SetPlaneProbeAction(ProjectionPlaneProbeAction.None, null);
						}
						else
						{
							SetPlaneProbeAction(ProjectionPlaneProbeAction.AddNewAdditionalPlaneConstruction, newPlane);
						}
					}
				}
				else//Anything else can only deal with the projection plane.
				{
					if (planesInProximity.Contains(this.ProjectionSettings.ProjectionPlane)) //Already projecting onto this plane
					{
						SetPlaneProbeAction(ProjectionPlaneProbeAction.RemoveProjectionPlane, this.ProjectionSettings.ProjectionPlane);
					}
					else
					{
						SetPlaneProbeAction(ProjectionPlaneProbeAction.AddNewPlaneConstruction, GetPreferredPlaneForProbeAction(planesInProximity));
					}
				}
			}
		}

		/// <summary>
		/// Defaults to the first plane; from the second onward, the first plane that is its own
		/// construction's actual physical toy wins. For [A, B, C] with B physical, B is returned.
		/// The list must be non-empty, which the caller checks first.
		/// </summary>
		static PlaneToy GetPreferredPlaneForProbeAction(List<PlaneToy> nearbyPlanes)
		{
			PlaneToy returnValue = nearbyPlanes[0];
			//Going in order, choose the first actual physical toy.
			for (int i = 1; i < nearbyPlanes.Count; i++)
			{
				PlaneToy toy = nearbyPlanes[i];
				Construction parent = toy.GetMyConstruction();
				if (parent != null && parent.GetActualPhysicalToy() == toy)
				{
					returnValue = toy;
					break;
				}
			}
			return returnValue;
		}

		private async Task CheckAutoMeasTarget()
		{
			if (!AutoMeasurementTargetEnabled) return;
			IMeasurementTarget curTgt = _measurementTarget;
			// Features farther than 0.1 m (the threshold the projection-plane proximity uses) are not
			// jumped to.
			IMeasurementTarget newTgt = _facade.Building.FindClosestMeasurementTarget(_instVm.Toy, curTgt, 0.1).Item1;
			// No target in range, or the same target as before, leaves everything unchanged and
			// plays no sound.
			if (newTgt == null || newTgt == curTgt) return;
			_instVm.SoundManager.OnMeasurementTargetChanged();
			PlayMeasurementTarget playTarget = _facade.PlayToysManager.GetFirstPlayMeasurementTargetForTarget(newTgt);
			_facade.PlayToysManager.SetActivePlayToy(playTarget);
			// This target change is awaited directly and not recorded in the accumulator, unlike
			// the one in InternalSetMeasurementTarget.
			await new MeasurementTargetChangedCommand(_facade, curTgt, newTgt, _instVm.Toy).Do();
			UpdateForNewTarget(newTgt);
		}

		/// <summary>
		/// Sends the latest position as a measurement only when guidance reports that an automatic
		/// trigger is due.
		/// </summary>
		private void TriggerMeasurementIfWithinGuideEnvelope()
		{
			Ray guidanceVector = null;
			PointToy nominalPt = null;
			if (IsGuidanceEnabledAndValid(ref guidanceVector, ref nominalPt, out _, out _, out bool autoTriggerMeasurement))
			{
				if (autoTriggerMeasurement)
				{
					_instVm.LiveInstrument.SendLastUpdateAsMeasurement();
				}
			}
		}

		//Hands back the intermediate values so callers need not compute them again.
		public bool IsGuidanceEnabledAndValid(ref Ray currentGuidanceRay, ref PointToy nominalPt, out PointBehaviorSettingsViewModel ptBehaviorSettings, out bool isInsideZone, out bool autoTriggerMeasurement)
		{
			// Returns true only for a GeometryConstruction target whose point settings have
			// guidance enabled and that has both a nominal and a guidance ray. isInsideZone is set
			// when the ray is shorter than GuidanceValue. An automatic trigger also needs
			// AutoTriggerMeasurementEnabled and a single-point target.
			ptBehaviorSettings = null;
			isInsideZone = false;
			autoTriggerMeasurement = false;

			GeometryConstructionToyViewModel gconVm = MeasurementTargetViewModel as GeometryConstructionToyViewModel;
			if (gconVm == null) return false;
			ptBehaviorSettings = gconVm.ConstructionBehaviorViewModel.Settings as PointBehaviorSettingsViewModel;
			if (ptBehaviorSettings == null || !ptBehaviorSettings.GuidanceEnabled) return false;

			GeometryConstruction gcon = gconVm.Toy;
			nominalPt = (PointToy)gcon.GetNominalOrComputedNominal();
			if (nominalPt == null) return false;

			currentGuidanceRay = gcon.GetGuidanceVectorToNominalOrComputedNominal(_instVm.Toy.LastPositionUpdate);
			if (currentGuidanceRay == null) return false;
			if (currentGuidanceRay.Length < ptBehaviorSettings.GuidanceValue) isInsideZone = true;
			if (isInsideZone && ptBehaviorSettings.AutoTriggerMeasurementEnabled && gcon.SinglePointMeasurement) //Send last position to update if valid and it would change the guide direction.
			{
				//Check if this construction has sent any points to its input bucket yet.
				bool anyMeasurements = gcon.GetInputBucket().GetSpecificChildToysAndDrillContainers<PointToy>().Any();
				// The first point always triggers. After that, a trigger happens only when the
				// current position is closer to the nominal than the existing valid point:
				// existing 2 mm and current 1 mm triggers, while current 3 mm does not.
				if (!anyMeasurements)
				{
					autoTriggerMeasurement = true;
				}
				else if (gcon.GetActualPhysicalToy() is PointToy existingMeasuredPt && existingMeasuredPt.Valid)
				{
					TargetToy newCenterPt = new TargetToy { Point = existingMeasuredPt.Point };
					// A null length compares false below, so no trigger happens.
					double? existingGuidanceRayLength = gcon.GetGuidanceVectorToNominalOrComputedNominal(newCenterPt).Length;
					if (existingGuidanceRayLength > currentGuidanceRay.Length)
					{
						autoTriggerMeasurement = true;
					}
				}
			}
			return true;
		}

		//This measurementToy/name is the result of this function's normal operation.
		public bool GetMeasuredPointPlacement(ObservationXyz observation, out Toy parent, out string name)
		{
			parent = null;
			name = null;
			double? samplingRms = observation.SamplingRms;
			if (samplingRms.HasValue)
			{
				ApplicationSettings settings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
				if (settings.RejectMeasurementIfOutsideRmsTolerance)
				{
					double rmsTolerance = settings.MeasurementRmsRejectionTolerance;
					// For example, a sampling RMS of 0.3 with a tolerance of 0.2 is rejected, and
					// the RMS value travels with the rejection packet.
					if (samplingRms > rmsTolerance)
					{
						_instVm.LiveInstrument.EnqueueNewPacket(new InstPakMeasurementRejectedForReason { RejectionReason = MeasurementRejectionReason.RmsExceeded, Payload = samplingRms });
						return false;
					}
				}
			}
			if (_measurementAccumulator is null)
			{
				logger.Error("Had to new up an accumulator in GetMeasuredPointPlacement! This indicates a ProbingStarted packet was not sent before this point was received.");
				// Fallback session for a point that arrived without a begin-scan call;
				// OnMeasuredPointPlaced or a rejection below ends it.
				_measurementAccumulator = new MeasurementAccumulator(owningController: this);
				_isTemporaryAccumulator = true;
			}
			if (_facade.State.QuickComparisonMode)
			{
				// Wraps the current target in a new point feature each time; the returned parent
				// is that point's input bucket.
				parent = MakeNewPointFeatureForQuickComparisonMode();
				name = FirstPointName;//First and only point placed under QC mode.
				return true;
			}

			var curMsmtTarget = _measurementTarget;
			if (curMsmtTarget == null)//The normal case: No measurement target, make new feature to contain the points.
			{
				MakeNewFeatureAndSetAsMeasurementTarget();
			}
			else
			{
				//Eval if pending measurement is outside of allowable guide direction.
				Ray guidanceVector = null;
				PointToy nominalPt = null;
				var isGuidanceEnabled = IsGuidanceEnabledAndValid(ref guidanceVector, ref nominalPt, out PointBehaviorSettingsViewModel ptBehaviorSettings, out bool isInsideZone, out _);
				// With "restrict to guide" on, a point outside the guidance zone is refused even
				// when auto-trigger did not fire.
				if (isGuidanceEnabled && ptBehaviorSettings.RestrictToGuideEnabled && !isInsideZone)
				{
					_instVm.LiveInstrument.EnqueueNewPacket(new InstPakMeasurementRejectedForReason { RejectionReason = MeasurementRejectionReason.OutsideOfGuideTolerance });
					DiscardTemporaryAccumulatorIfApplicable();
					return false;
				}
				else if (curMsmtTarget.SinglePointMeasurement)
				{
					// A single-point target holds one measurement, so the count is set to 1 and
					// the name is reused without being advanced.
					_currentMeasurementCount = 1UL;
					name = NextMeasurementName;
					parent = MeasurementParent;
					return true;
				}
				else if (AutoFeatureJumpEnabled && _facade.Building.IsMeasurementDistantFromFeature(observation, _instVm.Toy, (Toy)curMsmtTarget, OverwriteSettingsProfile<ApplicationSettings>.Instance.AutoFeatureJumpTolerance))
				{
					MakeNewFeatureAndSetAsMeasurementTarget();
				}
				else if (!curMsmtTarget.CanUseTargets)
				{
					if (OverwriteSettingsProfile<ApplicationSettings>.Instance.RejectMeasurementWhenFeatureIsInvalid)
					{
						_instVm.LiveInstrument.EnqueueNewPacket(new InstPakMeasurementRejectedForReason { RejectionReason = MeasurementRejectionReason.TargetInvalid });
						DiscardTemporaryAccumulatorIfApplicable();
						return false;
					}
					MakeNewFeatureAndSetAsMeasurementTarget();
				}
			}
			// Moves the candidate past names already under the parent, then the next name is
			// advanced past used names in the same way. The set itself gains the chosen name only
			// in OnMeasuredPointPlaced.
			while (CurrentTargetMeasurementNamesInUse.Contains(NextMeasurementName.ToUpper()))
			{
				NextMeasurementName = NextMeasurementName.IncrementOrStartNumbering();
			}
			name = NextMeasurementName;
			parent = MeasurementParent;
			NextMeasurementName = NextMeasurementName.IncrementName();
			while (CurrentTargetMeasurementNamesInUse.Contains(NextMeasurementName.ToUpper()))
			{
				NextMeasurementName = NextMeasurementName.IncrementName();
			}
			// Reading CurrentMeasurementCount first loads the count from the target when the cache
			// is empty, before adding this point.
			_currentMeasurementCount = CurrentMeasurementCount + 1;
			return true;
		}

		/// <summary>
		/// Needs the accumulator that GetMeasuredPointPlacement ensured. The new name goes into the
		/// cached set so later picks skip it, and the point's cubby joins the session.
		/// </summary>
		public void OnMeasuredPointPlaced(TargetToy newPoint)
		{
			//Save state.
			_isMeasuringThisFeature = true;
			CurrentTargetMeasurementNamesInUse.Add(newPoint.Name.ToUpper());
			var cubby = newPoint.GetFirstHolderOfMe();
			_measurementAccumulator.AddCreatedCubby(cubby);
			MeasurementHistory.Push(newPoint);

			if (!AutoMeasurementTargetEnabled && !_facade.State.QuickComparisonMode)
			{
				// The play list advances when a single-point target is done or the count reaches
				// the limit. With limit 0, the count is at least 1 here, so it never matches and
				// no advance happens.
				if (MeasurementTarget?.SinglePointMeasurement == true || (long)CurrentMeasurementCount == MeasurementTargetCountLimit)
				{
					var playManager = _facade.PlayToysManager;
					PlayToy nextPlayToy = playManager.GetNextUnskippedPlayToy();
					RunPlayToyCommand playCommand = new RunPlayToyCommand(_facade, nextPlayToy, !playManager.PlaybackInProgress);
					_measurementAccumulator.AddAndDoCommand(playCommand);
				}
				else
				{
					_instVm.LiveInstrument.EnqueueNewPacket(new InstPakPointCountChanged());
				}
			}
			else
			{
				_instVm.LiveInstrument.EnqueueNewPacket(new InstPakPointCountChanged());
			}

			// Only observations that carry a sampling RMS report it to the instrument.
			if (newPoint.GetLatestObservation().SamplingRms is double rms)
			{
				_instVm.LiveInstrument.EnqueueNewPacket(new InstPakPointWithRmsAdded() { rms = rms });
			}
			
			// Closes a fallback session right after its only point.
			DiscardTemporaryAccumulatorIfApplicable();
		}

		public void OnInstrumentDisconnected()
		{
			_measurementHistory = null;
		}

		/// <summary>
		/// The flag is cleared before the session ends through OnEndProbeScan, which runs the
		/// bundled command.
		/// </summary>
		void DiscardTemporaryAccumulatorIfApplicable()
		{
			if (!_isTemporaryAccumulator) return;
			logger.Error("A temporary Accumulator was necessary for this measurement session!");
			_isTemporaryAccumulator = false;
			OnEndProbeScan();
		}

		/// <summary>
		/// Both commands are recorded in the session and queued, setting the play toy first and
		/// then changing the target, and the controller's own state switches immediately.
		/// </summary>
		void InternalSetMeasurementTarget(IMeasurementTarget newTarget, PlayMeasurementTarget newPlayMeasTgt)
		{
			SetActivePlayToyCommand playMeasCmd = new SetActivePlayToyCommand(_facade, newPlayMeasTgt, true);
			_measurementAccumulator.AddAndDoCommand(playMeasCmd);
			// _measurementTarget still holds the old target here, because UpdateForNewTarget
			// replaces it only afterward.
			MeasurementTargetChangedCommand command = new MeasurementTargetChangedCommand(_facade, _measurementTarget, newTarget, _instVm.Toy);
			_measurementAccumulator.AddAndDoCommand(command);
			UpdateForNewTarget(newTarget);
		}

		/// <summary>
		/// A user-driven switch: no commands are recorded. Setting the same target again does
		/// nothing, and a different one first lets FinishCurrentFeature promote a measured plane.
		/// </summary>
		public void SetMeasurementTarget(IMeasurementTarget newTarget)
		{
			if (ReferenceEquals(newTarget, MeasurementTarget)) return;
			FinishCurrentFeature();
			UpdateForNewTarget(newTarget);
		}

		/// <summary>
		/// Every cache and the history are dropped because they describe the old target. A name is
		/// chosen only for a non-null target, and the instrument is told in every case.
		/// </summary>
		void UpdateForNewTarget(IMeasurementTarget newTarget)
		{
			_isMeasuringThisFeature = false;
			System.Threading.Interlocked.Exchange(ref _measurementTarget, newTarget);
			ClearCache();
			_measurementHistory = null;
			if (newTarget != null)
			{
				EnsureUniqueMeasurementName();
			}
			_instVm.LiveInstrument.EnqueueNewPacket(new InstPakMeasurementTargetChanged());
		}

		/// <summary>
		/// Only Automatic projection mode is affected. If points were measured on a
		/// GeometryConstruction whose actual result is a plane that clips no cloud, that plane
		/// becomes the projection plane for the features that follow.
		/// </summary>
		private void FinishCurrentFeature()
		{
			//Transition from projection to geometry automatically, with some exceptions, if the current feature is created from the selected projection plane
			//and the selected projection mode is plane.
			if (this.ProjectionSettings.SelectedProjectionMode == ProjectionMode.Automatic) //All other projection modes have no effect on projection state, so no automatic transition logic applicable.
			{
				if (_isMeasuringThisFeature)
					if (_measurementTarget is GeometryConstruction measuredGconTarget)
						if (measuredGconTarget.GetActual() is PlaneToy plane)
							if (plane.GetCloudWeClip() is null)
								this.ProjectionSettings.ProjectionPlane = plane;
			}
		}

		void EnsureUniqueMeasurementName()
		{
			// With user control on, the name typed in the display is kept and only moved past
			// clashes; otherwise it resets to the default.
			if (_nextPointNameControlIsEnabled) NextMeasurementName = NextMeasurementNameDisplay.BindableText;
			else NextMeasurementName = null;
			EnsureNextNameExistsAndIsUnique();
		}

		private void EnsureNextNameExistsAndIsUnique()
		{
			if (NextMeasurementName is null)
			{
				// A null name restarts at the first name, with scan pass names for clouds and
				// point names otherwise, and then moves past names already in use.
				NextMeasurementName = _measurementTarget is CloudBundle ? FirstScanPassName : FirstPointName;
			}
			while (CurrentTargetMeasurementNamesInUse.Contains(NextMeasurementName.ToUpper())) NextMeasurementName = NextMeasurementName.IncrementOrStartNumbering();
		}

		void MakeNewFeatureAndSetAsMeasurementTarget()
		{
			FinishCurrentFeature();

			MetrologyBuilding building = _facade.Building;
			Cubby cubby;
			Toy ret;
			Toy initialInputToy = null;
			PlayMeasurementTarget initialPlayToy = null;
			// With sticky features off, the new feature uses a fresh AutoFeatureBehavior; any
			// behavior that is not a GeometryBehavior creates a point group instead.
			object behavior = UseStickyFeatures ? LastStickyThing : new AutoFeatureBehavior();
			if (behavior is GeometryBehavior gbeh)
			{
				// A new instance is made so that features created one after another never share a
				// behavior object.
				gbeh = (GeometryBehavior)Activator.CreateInstance(behavior.GetType());
				if (gbeh is PointBehavior pbeh)
				{
					pbeh.DesiredConstructionMethod = ((PointBehavior)behavior).DesiredConstructionMethod;
				}
				// Without a user-chosen name, the default is the descriptive name with "1"
				// appended, so "Circle" becomes "Circle1".
				string geoName = NextFeatureNameControlIsEnabled ? GetNextUniqueFeatureName() : gbeh.DescriptiveName + 1;
				Toy buildingRoot = building.Root.Data;
				var appSettings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
				if (gbeh is ISingleInputPlanable sip)
				{
					// In reflective normal alignment, a new plane construction with its own play
					// target is created and used as input, and below it becomes the target instead
					// of the feature.
					if (ProjectionSettings.SelectedProjectionMode == ProjectionMode.ReflectiveNormalAlignment)
					{
						PlaneBehavior projectionPlaneBehavior = new PlaneBehavior();
						projectionPlaneBehavior.SetDefaultTolerances(appSettings.CriteriaToleranceLength, appSettings.CriteriaToleranceAngle, appSettings.FeatureFitTolerance,  appSettings.CloudFeatureExtractionTolerance);
						Cubby planeCubby = building.AddConstruction(buildingRoot, name: UI.Localization.Strings.ProjectionPlane + "1", desiredBehavior: projectionPlaneBehavior);
						initialInputToy = planeCubby.GetToy();
						_measurementAccumulator.AddCreatedCubby(planeCubby);
						initialPlayToy = new PlayMeasurementTarget();
						Cubby playToyCubby = building.AddToy(_facade.PlayToysManager.ActivePlayList, initialInputToy.Name, initialPlayToy);
						initialPlayToy.SetMeasurementTarget((IMeasurementTarget)initialInputToy);
						_measurementAccumulator.AddCreatedCubby(playToyCubby);
					}
					else
					{
						// Otherwise the current projection plane is the input; when none is set,
						// no input is added.
						initialInputToy = this.ProjectionSettings.ProjectionPlane;
					}
				}
				cubby = building.AddConstruction(buildingRoot, name: geoName, desiredBehavior: gbeh);
				gbeh.SetDefaultTolerances(appSettings.CriteriaToleranceLength, appSettings.CriteriaToleranceAngle, appSettings.FeatureFitTolerance, appSettings.CloudFeatureExtractionTolerance);
				ret = cubby.GetToy();
				if (initialInputToy != null)
				{
					InputBucket constr = ((Construction)ret).GetInputBucket();
					Construction constrCast = initialInputToy as Construction;
					// A construction contributes its actual result toy; any other toy is added as
					// it is.
					if (constrCast != null)
					{
						constr.AddChild(new Cubby(constrCast.GetActual()));
					}
					else
					{
						constr.AddChild(new Cubby(initialInputToy));
					}
				}
			}
			else
			{
				string pgName = NextFeatureNameControlIsEnabled ? GetNextUniqueFeatureName() : UI.Localization.Strings.PtGroup1;
				cubby = building.AddPointGroup(_facade.Building.Root.Data, name: pgName);
				ret = cubby.GetToy();
			}
			_measurementAccumulator.AddCreatedCubby(cubby);

			// Every new feature gets a play measurement target in the active play list.
			PlayMeasurementTarget playMeasTgt = new PlayMeasurementTarget();
			Cubby playMeasTgtCubby = building.AddToy(_facade.PlayToysManager.ActivePlayList, ret.Name, playMeasTgt);
			playMeasTgt.SetMeasurementTarget((IMeasurementTarget)ret);
			_measurementAccumulator.AddCreatedCubby(playMeasTgtCubby);

			if (NextFeatureNameControlIsEnabled)
			{
				//this is a user-specified name, not a default name. Don't do anything weird when this name assignment is undone (i.e. like clear the DefaultePrefix).
				_facade.OnToyWrapped(ret, (vm) => vm.NameChangedByUser = true);
			}
			// When a plane was created above, that plane is measured first, so it becomes the
			// target instead of the new feature.
			if (initialPlayToy != null)
				InternalSetMeasurementTarget((IMeasurementTarget)initialInputToy, initialPlayToy);
			else
				InternalSetMeasurementTarget((IMeasurementTarget)ret, playMeasTgt);
		}

		/// <summary>
		/// Wraps the current target, which must be a Toy, in a new point construction whose view
		/// model gets only the Cloud criterion. The controller's target is left unchanged, and the
		/// point's input bucket is returned as the parent.
		/// </summary>
		Toy MakeNewPointFeatureForQuickComparisonMode()
		{
			MetrologyBuilding building = _facade.Building;
			ConstructionBehavior behavior = new PointBehavior();
			string geoName = NextFeatureNameControlIsEnabled ? GetNextUniqueFeatureName() : UI.Localization.Strings.SurfaceComparison;
			//Wrap the current measurementTarget with a surface comparison-point behavior.
			Cubby cubby = building.AddConstruction((Toy)_measurementTarget, name: geoName, desiredBehavior: behavior);
			Construction point = cubby.GetToy() as Construction;
			_facade.OnToyWrapped(point, tvm =>
			{
				SurfaceComparisonPointViewModel qcvm = (SurfaceComparisonPointViewModel)tvm;
				//These settings should be the default stock active criteria, so just set them directly, skipping the command stack.
				qcvm.ActiveCriteriaSettings.Clear();
				qcvm.ActiveCriteriaSettings.Add(Criteria.Type.Cloud, true);
			});
			ApplicationSettings appSettings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
			behavior.SetDefaultTolerances(appSettings.CriteriaToleranceLength, appSettings.CriteriaToleranceAngle, appSettings.FeatureFitTolerance, appSettings.CloudFeatureExtractionTolerance);
			_measurementAccumulator.AddCreatedCubby(cubby);
			PlayMeasurementTarget playMeasTgt = new PlayMeasurementTarget();
			Cubby playMeasTgtCubby = building.AddToy(_facade.PlayToysManager.ActivePlayList, point.Name, playMeasTgt);
			playMeasTgt.SetMeasurementTarget(point);
			_measurementAccumulator.AddCreatedCubby(playMeasTgtCubby);
			if (NextFeatureNameControlIsEnabled)
			{
				//this is a user-specified name, not a default name. Don't do anything weird when this name assignment is undone (i.e. like clear the DefaultePrefix).
				_facade.OnToyWrapped(point, (vm) => vm.NameChangedByUser = true);
			}
			return point.GetInputBucketOrAdd();
		}

		/// <summary>
		/// Quick comparison mode refuses clouds. Each cloud starts its own session, replacing any
		/// accumulator left open, and OnMeasuredCloudPlaced ends it.
		/// </summary>
		public bool GetMeasuredCloudPlacement(out Toy parent, out string name)
		{
			parent = null;
			name = null;
			if (_facade.State.QuickComparisonMode)
			{
				_instVm.LiveInstrument.EnqueueNewPacket(new InstPakMeasurementRejectedForReason { RejectionReason = MeasurementRejectionReason.TargetInvalid });
				return false;
			}
			if (_measurementAccumulator != null)
			{
				logger.Error("GetMeasuredCloudPlacement() was called for a cloud with the accumulator non-null! This indicates a probingStarted/Ended packet problem.");
			}
			_measurementAccumulator = new MeasurementAccumulator(owningController: this);
			var curMsmtTarget = _measurementTarget;
			if (curMsmtTarget is null)//The normal case: No measurement target, make new cloud.
			{
				MakeNewCloudAndSetAsMeasurementTarget();
			}
			else if (!curMsmtTarget.CanUseClouds)
			{
				if (OverwriteSettingsProfile<ApplicationSettings>.Instance.RejectMeasurementWhenFeatureIsInvalid)
				{
					_instVm.LiveInstrument.EnqueueNewPacket(new InstPakMeasurementRejectedForReason { RejectionReason = MeasurementRejectionReason.TargetInvalid });
					// Rejecting a cloud discards the session without running anything.
					_measurementAccumulator = null;
					return false;
				}
				MakeNewCloudAndSetAsMeasurementTarget();
			}
			// Unlike points, the cloud name is not checked against names in use here; it is
			// advanced once for the next cloud.
			name = NextMeasurementName;
			parent = MeasurementParent;
			NextMeasurementName = NextMeasurementName.IncrementName();
			return true;
		}

		/// <summary>
		/// Creates a cloud bundle with a clipping plane and voxel settings taken from the
		/// application settings. Play targets are added for both the plane and the cloud, and the
		/// cloud becomes the target.
		/// </summary>
		void MakeNewCloudAndSetAsMeasurementTarget()
		{
			FinishCurrentFeature();
			MetrologyBuilding building = _facade.Building;
			string cloudName = NextFeatureNameControlIsEnabled ? GetNextUniqueFeatureName() : UI.Localization.Strings.Cloud1;
			Cubby cloudCubby = building.AddCloudBundle(building.Root.Data, name: cloudName, enableVoxelization: OverwriteSettingsProfile<ApplicationSettings>.Instance.VoxelizeNewClouds, addNewClippingPlane: true);
			_measurementAccumulator.AddCreatedCubby(cloudCubby);
			CloudBundle cloud = (CloudBundle)cloudCubby.GetToy();
			cloud.VoxelCloudVoxelSize = OverwriteSettingsProfile<ApplicationSettings>.Instance.VoxelSize;

			// Takes the clipping plane created because addNewClippingPlane was true.
			Construction clippingPlaneConstruction = (Construction)cloud.GetClippingPlaneBucket().GetDirectChildToys().First();

			PlayMeasurementTarget tempPlaneMsmtTarget = new PlayMeasurementTarget();
			Cubby tempPlaneCubby = building.AddToy(_facade.PlayToysManager.ActivePlayList, clippingPlaneConstruction.Name, tempPlaneMsmtTarget);
			tempPlaneMsmtTarget.SetMeasurementTarget(clippingPlaneConstruction);

			PlayMeasurementTarget tempCloudMsmtTarget = new PlayMeasurementTarget();
			Cubby tempCloudCubby = building.AddToy(_facade.PlayToysManager.ActivePlayList, cloud.Name, tempCloudMsmtTarget);
			tempCloudMsmtTarget.SetMeasurementTarget(cloud);

			_measurementAccumulator.AddCreatedCubby(tempPlaneCubby);
			_measurementAccumulator.AddCreatedCubby(tempCloudCubby);
			InternalSetMeasurementTarget(cloud, tempCloudMsmtTarget);
		}

		/// <summary>
		/// Adds the cloud's point count to the cached count, records the cloud and its cubby, then
		/// ends the session started in GetMeasuredCloudPlacement.
		/// </summary>
		public void OnMeasuredCloudPlaced(MeasuredCloudToy newCloud)
		{
			_currentMeasurementCount = CurrentMeasurementCount + newCloud.ComputePointCount();
			MeasurementHistory.Push(newCloud);
			_instVm.LiveInstrument.EnqueueNewPacket(new InstPakPointCountChanged());
			_measurementAccumulator.AddCreatedCubby(newCloud.GetFirstHolderOfMe());
			EndMeasurementSession();
		}

		private bool _canChangeFeatureType;
		/// <summary>
		/// Only UpdateUIForMeasurementTargetChange sets this, from whether the target
		/// construction's behavior is user-swappable.
		/// </summary>
		public bool CanChangeFeatureType
		{
			get => _canChangeFeatureType;
			private set
			{
				if (value == _canChangeFeatureType) return;
				_canChangeFeatureType = value; RaisePropertyChanged();
			}
		}

		public List<SwappableBehavior> ChangeableFeatureTypes => ConstructionHelper.UserSwappableBehaviors;

		private ICommand _setFeatureType;

		/// <summary>
		/// Changes the geometry type through the current target's view model at the time of
		/// execution; targets that are not constructions are ignored.
		/// </summary>
		public ICommand SetFeatureType => _setFeatureType ?? (_setFeatureType = new DelegateCommand<SwappableBehavior>(beh =>
		{
			if (MeasurementTargetViewModel is IConstructionToyVmBase vm)
			{
				vm.GeometryType.CurrentSelection = beh;
			}
		}));

		private AsyncDelegateCommand _deleteLastMeasurement;
		/// <summary>
		/// Can execute while any item in the history is still connected; execution runs
		/// DeleteLastMeasurementCommand.
		/// </summary>
		public IAsyncCommand DeleteLastMeasurement
		{
			get
			{
				if (_deleteLastMeasurement == null)
				{
					_deleteLastMeasurement = new AsyncDelegateCommand(async _ =>
					{
						DeleteLastMeasurementCommand command = new DeleteLastMeasurementCommand(_facade, _instVm);
						await command.Run();
					},
					_ => (from measuredToy in MeasurementHistory.GetAllItems()
						where !measuredToy.IsDisconnected()
						select measuredToy).Any());
				}
				return _deleteLastMeasurement;
			}
		}

		/// <summary>
		/// The instrument's delete button carries out a pending plane action when there is one,
		/// then re-evaluates proximity and plays a matching sound. Otherwise it deletes the last
		/// measurement, or, when nothing can be deleted, steps back to the previous play toy.
		/// </summary>
		public void OnDeleteLastRequestedByInstrument()
		{
			switch (PlaneProbeAction)
			{
				case ProjectionPlaneProbeAction.EditPlaneConstruction:
					(new SetProjectionPlaneCommand(_facade, null, ((Construction)MeasurementTarget).Yield())).Run();
					UpdateProjectionPlaneProximityCapability();
					_instVm.SoundManager.OnInstrumentRemovedLastProjectionPlane();
					break;
				case ProjectionPlaneProbeAction.RemoveProjectionPlane:
					(new SetProjectionModeSettingsCommand(_facade, ProjectionMode.Automatic, null, ((IHaveProjectionSettings)_facade.ProjectionPlaneSelector.DataContext).ProjectionSettings)).Run();
					UpdateProjectionPlaneProximityCapability();
					_instVm.SoundManager.OnInstrumentRemovedLastProjectionPlane();
					break;
				case ProjectionPlaneProbeAction.AddNewPlaneConstruction:
					(new SetProjectionModeSettingsCommand(_facade, ProjectionMode.Automatic, PlaneForProbeAction, ((IHaveProjectionSettings)_facade.ProjectionPlaneSelector.DataContext).ProjectionSettings)).Run();
					UpdateProjectionPlaneProximityCapability();
					_instVm.SoundManager.OnProbeMeasurement();
					break;
				case ProjectionPlaneProbeAction.AddNewAdditionalPlaneConstruction:
					(new SetProjectionPlaneCommand(_facade, PlaneForProbeAction, ((Construction)MeasurementTarget).Yield())).Run();
					UpdateProjectionPlaneProximityCapability();
					_instVm.SoundManager.OnProbeMeasurement();
					break;
				default:
					// The async command is started through ICommand and is not awaited.
					if (((ICommand)DeleteLastMeasurement).CanExecute(null))
					{
						((ICommand)DeleteLastMeasurement).Execute(null);
					}
					else
					{
						//If we can't delete the last measurement because there aren't any, play the previous play toy.
						base._facade.PlayToysManager.PlayPrevious();
					}
					break;
			}
		}

		/// <summary>
		/// Cloud targets show their point count, or, when voxelized, "voxelized / total" with "..."
		/// while the voxels are dirty. Other targets show "X of N" when a limit exists and the
		/// plain count otherwise. With no target the text is empty.
		/// </summary>
		public string XofNCount
		{
			get
			{
				if (_measurementTarget == null) return string.Empty;
				CloudBundle bundle = _measurementTarget as CloudBundle;
				if (bundle != null)
				{
					if (!bundle.CreateVoxelizedCloud) return string.Format("{0:N0}", bundle.PointCount);
					return string.Format("{0} / {1:N0}", bundle.Dirty ? "..." : bundle.PointCountVoxelixed.ToString("N0"), bundle.PointCount);
				}
				//Not a cloud bundle, use points.
				return MeasurementTargetCountLimit > 0 ? string.Format(UI.Localization.Strings.XofN, CurrentMeasurementCount, MeasurementTargetCountLimit) : string.Format("{0:N0}", CurrentMeasurementCount);
			}
		}

		public string ScanBufferPointCount
		{
			get
			{
				// A null or zero buffer count shows nothing.
				ulong? count = _instVm.LiveInstrument?.ScanBufferPointCount;
				if (count != null && count != 0)
				{
					return string.Format("{0:N0}", count);
				}
				return string.Empty;
			}
		}

		public void OnScanBufferPointCountChanged()
		{
			RaisePropertyChanged(nameof(ScanBufferPointCount));
		}

		/// <summary>
		/// Reacts only when the measurement parent is among the changed containers; an empty list
		/// returns right away. Name and count caches are rebuilt, and the next name is rechecked.
		/// </summary>
		public void OnContainerContentsChanged(List<Toy> parentToys)
		{
			//No one cares about non-cloud (or at least non-measurement target) containers
			if (parentToys.All(t => t != MeasurementParent))
			{
				return;
			}
			ClearParentContainerCache();
			EnsureUniqueMeasurementName();
			UpdateUIForPointCountChange();
		}

		/// <summary>
		/// Parent and limit depend on the target itself, while names and count depend on the
		/// parent's contents, so contents changes clear only the latter.
		/// </summary>
		private void ClearCache()
		{
			_wrapperForMeasurementParent = null;
			_measurementTargetCountLimit = null;
			ClearParentContainerCache();
		}

		private void ClearParentContainerCache()
		{
			_currentTargetMeasurementNamesInUse = null;
			_currentMeasurementCount = null;
		}

		/// <summary>
		/// MeasurementTargetViewModel is announced only once the target's view model exists,
		/// through OnToyWrapped. SetFeatureType is reset to null, so its next access builds a new
		/// command.
		/// </summary>
		public void UpdateUIForMeasurementTargetChange()
		{
			var target = _measurementTarget;
			if (target is Construction construction)
			{
				CanChangeFeatureType = ConstructionHelper.IsUserSwappable(construction.Behavior);
			}
			else
			{
				CanChangeFeatureType = false;
			}
			_setFeatureType = null;
			if (target == null)
			{
				RaisePropertyChanged(nameof(MeasurementTargetViewModel));
			}
			else
			{
				_facade.OnToyWrapped((Toy)target, _ =>
				{
					RaisePropertyChanged(nameof(MeasurementTargetViewModel));
				});
			}
			RaisePropertyChanged(nameof(CanChangeFeatureType));
			UpdateUIForPointCountChange();
		}

		public void UpdateUIForPointCountChange()
		{
			// CanExecuteChanged is raised through the UI dispatcher, since this may be called from
			// other threads.
			GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Action(() =>
			{
				DeleteLastMeasurement.RaiseCanExecuteChanged();
			}));
			if (NextPointNameControlIsEnabled)
			{
				_facade.RequestRefresh(NextMeasurementNameDisplay);
			}
			if (_measurementTarget != null)
			{
				RaisePropertyChanged(nameof(XofNCount));
			}
		}

		public void UpdateUIForRejectedMeasurements()
		{
			RaisePropertyChanged(nameof(ScanBufferPointCount));
		}
	}
}
