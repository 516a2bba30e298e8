/*
 * Creates a point group toy under a parent cubby and can optionally wire it into the session. The
 * optional steps add a play measurement target for it, make it the primary HUD instrument's
 * measurement target, copy point inputs into it, and update an instrument's last sticky thing.
 * Each step runs as a nested command after the new cubby is recorded for undo, in that fixed
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreatePointGroupCommand : CommandWithToyResult<PointGroupToy>
    {
        public CreatePointGroupCommand(IFacade facade, Cubby parentCubby = null, IEnumerable<Cubby> inputs = null, bool setMeasurementTarget = true, bool addPlayToy = true)
            : base(facade)
        {
            ParentCubby = parentCubby;
            _setMeasurementTarget = setMeasurementTarget;
            Inputs = inputs;
            _addPlayToy = addPlayToy;
        }

        public string Name { get; set; }
        public Cubby ParentCubby { get; private set; }
        public IInstrumentToyViewModel InstrumentWhoseStickyIsAffected { private get; set; }
        public IEnumerable<Cubby> Inputs { get; }

        readonly bool _setMeasurementTarget;
        readonly bool _addPlayToy;

        public override async Task Do()
        {
            // When Analytics is null, the key is null and is passed to SignalAnalytics unchanged.
            var key = Analytics?.GetFeatureAnalyticsKey("PointGroup");
            SignalAnalytics(key);

            var groupName = Name ?? Strings.PtGroup1;

            // ParentCubby is written back, so after Do it reports the root when no parent was
            // given.
            ParentCubby = ParentCubby ?? Building.Root;
            var newCubby = Building.AddPointGroup(ParentCubby, groupName);
            var newPtGroup = newCubby.GetToy();
            AddToUndo(newCubby);
            if (_addPlayToy)
            {
                var cmd = new AddPlayMeasurementTargetCommand(Facade, (IMeasurementTarget)newCubby.GetToy(), -1);
                await DoNestedCommand(cmd);
            }

            var activeInstrumentToy = Facade.InstManager.PrimaryHudModel?.Toy;
            // The target is set only when requested and when a primary HUD instrument toy exists.
            // Otherwise the step is skipped without notice.
            if (_setMeasurementTarget && activeInstrumentToy != null)
            {
                var cmd = new SetMeasurementTargetCommand(Facade, activeInstrumentToy, (IMeasurementTarget)newPtGroup);
                await DoNestedCommand(cmd);
            }

            if (Inputs != null && Inputs.Any())
            {
                // Only cubbies whose data is a PointToy are copied into the new group's toy, and
                // other inputs are ignored.
                var pointCubbies = Inputs.Where(c => c.Data is PointToy);
                var cmd = new CopyCommand(Facade, pointCubbies, newCubby.GetToy());
                await DoNestedCommand(cmd);
            }

            if (InstrumentWhoseStickyIsAffected != null)
            {
                await DoNestedCommand(new SetLastStickyThingCommand(Facade, InstrumentWhoseStickyIsAffected.Toy, new PointGroupToy()));
                // prob dont need to undo this
            }

            RequestDirtSweep();
        }

        public override string Description
        {
            get => Strings.Create_Point_Group;
            set { }
        }
    }
}
