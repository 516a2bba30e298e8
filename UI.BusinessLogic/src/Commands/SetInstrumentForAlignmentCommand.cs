/*
 * Assigns an instrument to an alignment as an undoable command. Do saves the instrument's current
 * transform and the alignment's current instrument, calls SetInstrument, notifies the building and
 * requests a dirt sweep. Undo uses the saved transform as its sign that Do ran. It detaches the
 * alignment's prescribed instrument child and restores the previous instrument if there was one.
 * Then it notifies the building and moves the instrument back to the saved transform.
 */
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetInstrumentForAlignmentCommand : CommandBase
    {
        private NScalingTransform _oldInstrumentTransform;
        private Instrument _oldInstrument;

        public SetInstrumentForAlignmentCommand(IFacade facade, Alignment alignment, Instrument instrument) :
            base(facade)
        {
            Alignment = alignment;
            Instrument = instrument;
        }

        public override async Task Do()
        {
            // Returning here leaves _oldInstrumentTransform null, which is the value Undo checks.
            if (Instrument == null || Alignment == null)
                return; // don't run empty commands

            // Undo later moves the instrument back to this transform, so it is taken before
            // SetInstrument runs.
            _oldInstrumentTransform = Instrument?.InstTrans;
            _oldInstrument = Alignment.GetInstrument();
            Alignment.SetInstrument(Instrument);
            Facade.Building.OnThingChangedAutoCancel(Alignment);
            this.RequestDirtSweep();
        }

        public override async Task Undo()
        {
            logger.Debug("Restoring instrument transform to transform before instrument was set on the alignment.");
            // If Do returned early nothing was saved, so Undo does nothing. Otherwise the alignment
            // gets its previous instrument (or none) back before the instrument is moved back.
            if (_oldInstrumentTransform != null)
            {
                Alignment.GetPrescribedChild(def.PrescChildTypeIds.Instrument)?.DetachToy();
                if (_oldInstrument != null)
                    Alignment.SetInstrument(_oldInstrument);
                Facade.Building.OnThingChangedAutoCancel(Alignment);
                // The instrument is moved only after the alignment's previous instrument has been
                // restored and the building notified.
                Facade.Building.MoveInstrument(Instrument, _oldInstrumentTransform);
                RequestDirtSweep();
            }
        }

        public override string Description
        {
            get { return Strings.Set_Instrument_For_Alignment; }
            set { }
        }

        public Instrument Instrument { get; set; }
        public Alignment Alignment { get; set; }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SetInstrumentForCommand");
    }
}
