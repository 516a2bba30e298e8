/*
 * Sets one overall scale on a group of instruments, as an undoable command. The constructor
 * records each instrument's current scale. Do writes the new value to every instrument and
 * notifies each one. Undo writes each recorded value back. Both finish with one dirt sweep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static UI.Interfaces.Commands.Base.CommandExtensionMethods;

namespace UI.BusinessLogic.Commands
{
    public class SetInstrumentScaleCommand : CommandBase
    {
        private readonly List<Instrument> _instruments;
        private readonly double _newValue;

        private readonly Dictionary<Instrument, double> _previousInstrumentScale = new Dictionary<Instrument, double>();

        public SetInstrumentScaleCommand(IFacade facade, List<Instrument> instruments, double newValue) : base(facade)
        {
            _instruments = instruments;
            _newValue = newValue;

            // ToDictionary throws if an instrument appears twice in the list.
            _previousInstrumentScale.AddRange(_instruments.ToDictionary(i => i, i => i.GetOverallInstrumentScale()));
        }

        public override string Description
        {
            get => Strings.Set_Instrument_Scale;
            set { }
        }

        public override async Task Do()
        {
            foreach (var instrument in _instruments)
            {
                instrument.SetOverallInstrumentScale(_newValue);
                instrument.OnThingChangedAutoCancel();
            }
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            foreach (var pi in _previousInstrumentScale)
            {
                var inst = pi.Key;

                inst.SetOverallInstrumentScale(pi.Value);
                // After restoring, the scale must read back equal to the recorded value within a
                // tolerance of 1e-14. If it does not, the assertion reports the localized message.
                this.Assert(inst.GetOverallInstrumentScale().IsEqualWithinTolerance(pi.Value, 1e-14), Strings.On_undo_Instrument_scale_should_be_equal_to_previous_scale__);

                inst.OnThingChangedAutoCancel();
            }
            RequestDirtSweep();
        }
    }
}
