namespace UI.BusinessLogic.Commands
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Base;
    using Interfaces.Data;
    using Interfaces.Graphics;
    using Interfaces.Prompting;
    using Localization;
    using GARSALIA.Core;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using UI.BusinessLogic.Base;
    using Strings = UI.Localization.Strings;

    /// <summary>
    /// Aligns the instrument to CAD from one selected cloud point: it builds a CAD-surroundings
    /// construction, adds the point as a measurement, and records the resulting instrument move.
    /// </summary>
    public class PerformCloudToCadGuidepointAlignmentBuckCommand : CommandBase
    {
        public NScalingTransform AppliedDeltaTransform { get; private set; }

        private CreateConstructionFromPhysicalToyExtractCommand _createConstructionCommand;
        private Instrument _instrument;
        private NScalingTransform _originalInstrumentPosition;
        
        public ICadComponentSelection CadSelection { get; set; }
        public ICloudSelection CloudSelection { get; set; }

        public Cubby ParentCubby { get; set; }

        public PerformCloudToCadGuidepointAlignmentBuckCommand(IFacade facade, Instrument instrument, ICadComponentSelection cadSelection, ICloudSelection cloudSelection, Cubby parentCubby) : base(facade)
        {
            this.CadSelection = cadSelection;
            this.ParentCubby = parentCubby;
            this.CloudSelection = cloudSelection;
            this._instrument = instrument;
        }

        public override async Task Do()
        {
            if (_instrument == null || CadSelection == null || CloudSelection == null || ParentCubby == null)
            {
                LastResult = false;
                return;
            }

            // Only the first selected point is used; an empty selection throws here.
            var bestPointInWorld = CloudSelection.SelectedPointsInWorld.First();
            
            // make sure everything in the local data model is current before we make any decisions, b/c we don't
            //  want to spend a lot of time doing alignment only to discover that the CAD was built from OTHER points
            await Facade.DemandDirtSweep();

            // record original instrument orientation, so we can undo
            _originalInstrumentPosition = _instrument.InstTrans.MakeCopy();

            // create the construction
            _createConstructionCommand = new CreateConstructionFromPhysicalToyExtractCommand(
                this.Facade, 
                this.CadSelection.YieldList(),
                this.ParentCubby,
                CadExtractionMode.CadSurfacePoints,
                null,
                null,
                -1,
                true,
                false,
                false,
                false,
                true)
            {
                BlockSweeps = true
            };
            await DoNestedCommand(_createConstructionCommand);

            // turn off the construction
            var newConstruction = _createConstructionCommand.NewConstruction;
            var setVisibilityCommand = new SetVisibilityCommand(this.Facade, newConstruction.Yield(), VisibilityState.Hidden);
            await DoNestedCommand(setVisibilityCommand);

            // add the point to the cloud bundle
            var bestPointInInstrument = (!_instrument.InstTrans) * bestPointInWorld.GetNVector();
            this.Facade.Building.AddMeasurement(newConstruction.GetInputBucket(), Strings.Pt1,
                new ObservationXyz() { Measurement = bestPointInInstrument }, _instrument);

            // ensure up-to-date
            await Facade.DemandDirtSweep();

            // compute the transform that was applied (via guidepoint, etc.)
            var newInstrumentPosition = _instrument.InstTrans.MakeCopy();
            // Delta = new * inverse(original), so Redo can reapply it as delta * original.
            AppliedDeltaTransform = newInstrumentPosition * !_originalInstrumentPosition;
        }

        public override async Task Undo()
        {
            // Undo assumes Do has completed; if Do returned early, the command field is null and
            // this throws.
            await _createConstructionCommand.Undo();
            Building.MoveInstrument(_instrument, _originalInstrumentPosition);
            base.RequestDirtSweep();
        }

        public override async Task Redo()
        {
            await _createConstructionCommand.Redo();
            // Reapplies the recorded delta to the original position instead of rerunning the
            // alignment.
            Building.MoveInstrument(_instrument, AppliedDeltaTransform * _originalInstrumentPosition);
            base.RequestDirtSweep();
        }

        public override string Description { get => Strings.GuidePointCreation; set { } }
    }
}
