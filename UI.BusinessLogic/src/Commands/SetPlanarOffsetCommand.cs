/*
 * Changes the planar offset of one point toy and, on Undo, restores the offset it had before Do.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetPlanarOffsetCommand : CommandBase
    {
        private readonly PointToy _targetToy;
        private readonly double _newValue;
        private double _oldValue;

        public SetPlanarOffsetCommand(IFacade facade, PointToy targetToy, double newValue) : base(facade)
        {
            _targetToy = targetToy;
            _newValue = newValue;
        }

        /// <summary>
        /// A toy with no offsets object gets a new one, so the value can always be written; the
        /// offsets object is written back with SetTargetOffsets before the change is posted.
        /// </summary>
        private void SetPlanarOffset(PointToy toy, double value)
        {
            var offsets = toy.GetTargetOffsets();
            if (offsets == null)
            {
                offsets = new TargetOffsets();
            }
            offsets.Offset = value;

            toy.SetTargetOffsets(offsets);
            PostChangesToToy(toy, true, true);
        }


        public override string Description
        {
            get => string.Format(Strings.Set_planar_offset_for__0_, _targetToy);
            set { }
        }

        public override async Task Do()
        {
            // The old value is read each time Do runs, just before the change is made.
            _oldValue = _targetToy.GetTargetOffset();
            SetPlanarOffset(_targetToy, _newValue);
        }

        public override async Task Undo()
        {
            SetPlanarOffset(_targetToy, _oldValue);
        }
    }
}
