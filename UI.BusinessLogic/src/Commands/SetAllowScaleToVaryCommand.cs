/*
 * Sets the vary-scale flag on a set of alignments, posts each change and requests a dirt sweep.
 * Undo writes the opposite flag and restores each alignment's instrument scale. The scales are
 * captured in the constructor, so they reflect the state when the command was built, not when Do
 * ran.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using _Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetAllowScaleToVaryCommand : CommandBase
    {
        private readonly bool _varyScale;

        public override string Description { get; set; } = _Strings.Set_Vary_Scale;

        private List<Alignment> Alignments { get; set; }

        private readonly Dictionary<Alignment, double> previousInstrumentScale = new Dictionary<Alignment, double>();

        public SetAllowScaleToVaryCommand(IFacade facade, List<Alignment> alignments, bool varyScale) : base(facade)
        {
            Alignments = alignments;
            _varyScale = varyScale;
            // The dictionary keys are the alignments themselves. A list holding the same alignment
            // twice makes ToDictionary throw, so duplicates fail at construction.
            previousInstrumentScale.AddRange(Alignments.ToDictionary(a => a, a => a.GetInstrument().GetOverallInstrumentScale()));
        }

        private void SetVaryScale(bool varyScale)
        {
            foreach (var alignment in Alignments)
            {
                alignment.Behavior.Settings.VaryScale = varyScale;
                alignment.OnThingChangedAutoCancel();
            }
        }

        public override async Task Do()
        {
            SetVaryScale(_varyScale);
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Undo writes the negation of the requested flag rather than a saved value. It relies
            // on each alignment having held the opposite flag before Do.
            SetVaryScale(!_varyScale);

            foreach (var kvp in previousInstrumentScale)
            {
                var inst = kvp.Key.GetInstrument();
                inst.SetOverallInstrumentScale(kvp.Value);
                // After the scale is written back, it is asserted to match the saved value within
                // 1E-14. A setter that shifts the value by more than that trips the assertion.
                this.Assert(inst.GetOverallInstrumentScale().IsEqualWithinTolerance(kvp.Value, 1E-14), _Strings.On_undo_Instrument_scale_should_be_equal_to_previous_scale__);
                inst.OnThingChangedAutoCancel();
            }
            // Each instrument is notified inside the loop, but one dirt sweep covers them all.
            RequestDirtSweep();
        }
    }
}
