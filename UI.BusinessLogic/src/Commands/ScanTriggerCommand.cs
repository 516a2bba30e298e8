/*
 * Starts or ends a scan on an instrument's live connection, chosen by StartScan, and cannot be
 * undone.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Data;
using Data = GARSALIA.Data;

namespace UI.BusinessLogic.Commands
{
	public class ScanTriggerCommand : CommandBase
	{
		public override string Description { get; set; }

		public GARSALIA.Data.Metrology.Instrument Instrument { get; }

		public bool StartScan { get; }

		protected override bool Undoable => false;

		public ScanTriggerCommand(IFacade facade, GARSALIA.Data.Metrology.Instrument instrument, bool startScan)
			: base(facade)
		{
			Instrument = instrument;
			StartScan = startScan;
		}

		public override async Task Do()
		{
			var instVm = Instrument?.GetToy()?.GetViewModel() as IInstrumentToyViewModel;
			// The instrument's toy must already have a view model before this command runs.
			this.Assert(instVm != null, "No ViewModel for the instrument..");

			// Scans are toggled only in scanning mode on an instrument that takes begin/end
			// commands; otherwise the command does nothing.
			if (instVm.LiveInstrument != null && instVm.LiveInstrument.HasScanning && instVm.LiveInstrument.MeasureMode == InstrumentMeasurementType.Scan && instVm.LiveInstrument.CanAcceptBeginEndScanCommands)
			{
				// If the instrument is not connected, lacks scanning, is not in scan mode or
				// cannot take begin/end scan commands, Do returns without acting.
				var lit = instVm.LiveInstrument as LiveInstrumentViewModel;
				if (StartScan)
				{
					// True begins a scan and false ends it, so one command type serves both
					// triggers.
					lit.LiveInstrument.BeginScan();
				}
				else
				{
					lit.LiveInstrument.EndScan();
				}
			}
		}
	}
}
