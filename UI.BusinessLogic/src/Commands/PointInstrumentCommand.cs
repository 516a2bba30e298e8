using System;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Data = GARSALIA.Data;
using Instruments = GARSALIA.Instruments;

namespace UI.BusinessLogic.Commands
{
	public class PointInstrumentCommand : CommandBase
	{
		private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("PointInstrumentCommand");

		public GARSALIA.Data.Metrology.Instrument Instrument { get; }

		public NVector Point { get; }

		/// <summary>
		/// Zero delay shows progress at once, since driving a physical instrument can take a while.
		/// </summary>
		public override int? ProgressIndicatorDelay { get; } = 0;

		public Instruments.Interface.LiveInstrumentInterface LiveInstrument =>
			((Facade.WaitForToyToBeWrapped(Instrument) as IInstrumentToyViewModel)?.LiveInstrument as LiveInstrumentViewModel)?.LiveInstrument;

		private bool _canUndo = true;

		private NVector _prevDriven;

		public override string Description { get; set; } = Strings.Point_Instrument;

		public PointInstrumentCommand(IFacade facade, GARSALIA.Data.Metrology.Instrument instrument, NVector point)
			: base(facade)
		{
			Instrument = instrument;
			Point = point;
		}

		protected override bool Undoable => _canUndo;

		/// <summary>
		/// Get whether or not we want to inform the developer about this command being cancel-able.
		/// </summary>
		public override bool IsCancelable => true;

		public override async Task Do()
		{
			// Call drive, manage a thread that cancels drive if/when the user chooses
			var allDone = new ManualResetEventSlim();
			// The watcher polls every 100 ms for cancellation and stops once the drive returns; it
			// is skipped in unit tests.
			if (!Globals.InUnitTest)
			{
				Task.Run(async () =>
				{
					while (!allDone.IsSet)
					{
						if (CancelToken?.IsCancellationRequested == true)
						{
							Instrument.GetViewModel<InstrumentToyViewModel>(Facade).LiveInstrumentVM.CancelDriveToPoint();
							break;
						}

						await Task.Delay(100);
					}
				});
			}

			// Read the last driven point before we update it, if we don't have one, disable undo.
			LiveInstrument.GetLastDrivenPoint(out var prevDriven);
			_prevDriven = prevDriven;
			if (prevDriven == null)
			{
				_canUndo = false;
			}

			// A false result is only stored; Do does not throw when the drive fails.
			LastResult = DriveFromWorldPoint(Facade, Instrument, LiveInstrument, Point);
			allDone.Set();
			Building.OnToyCosmeticChange(Instrument);
		}

		public override async Task Undo()
		{
			// Undo drives back to the point the instrument reported as last driven before Do, already in
			// instrument coordinates, so no mapping is applied.
			if (_prevDriven != null)
			{
				if (!DriveToInstPoint(LiveInstrument, _prevDriven))
				{
					throw new CommandFailureException(Strings.Failed_driving_to_point_);
				}
			}
			else
			{
				throw new CommandFailureException(Strings.Instrument_does_not_have_a_last_driven_point_);
			}
			Building.OnToyCosmeticChange(Instrument);
		}

		public static bool DriveFromWorldPoint(IFacade Facade, GARSALIA.Data.Metrology.Instrument inst, Instruments.Interface.LiveInstrumentInterface liveInstrument, NVector driveBlg)
		{
			logger.Debug("Drive to before map: " + driveBlg);
			var driveInst = MapBuildingPointToInstrument(Facade, inst, driveBlg);
			logger.Debug("Drive to After map: " + driveInst);
			return DriveToInstPoint(liveInstrument, driveInst);
		}

		private static bool DriveToInstPoint(Instruments.Interface.LiveInstrumentInterface liveInstrument, NVector driveInst)
		{
			return liveInstrument.DriveToPoint(driveInst);
		}

		/// <summary>
		/// Since we are measuring a point, we are trying to determine the result position in building space.
		/// If the instrument is registered to the building, the instrument will return measurements
		/// within some other coordinate system. So, we're going to
		/// --get the instrument to building transform, temporarily setting the identity
		/// --understand what point in instrument-coordinates the world position maps to
		/// --position the instrument (instrumentdependent)
		/// --measure the point. Result is building-space target point.
		/// </summary>
		private static NVector MapBuildingPointToInstrument(IFacade facade, GARSALIA.Data.Metrology.Instrument instrument, NVector worldPt)
		{
			// The view model gives the instrument's length units, so an unwrapped instrument
			// cannot be mapped.
			if (!(facade.WaitForToyToBeWrapped(instrument) is InstrumentToyViewModel instVm))
			{
				throw new InvalidOperationException("Toy should be wrapped, otherwise something executed out of sync with command queue..");
			}
			var profile = instVm.LiveInstrumentVM.InstUnits;

			var rval = instrument.MapPointToInstrumentCoordinates(worldPt);
			// Maps the point into instrument coordinates first, then converts from building units
			// to the instrument's units, e.g. a factor of 1000 turns 1.5 into 1500.
			var scaleFactor = UnitOfLength.GetConversionFactor(facade.Building.Converter.BuildingUnits, profile);
			rval.Scale(scaleFactor);
			return rval;
		}
	}
}
