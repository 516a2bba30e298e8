/*
 * Changes the direction of physical toys through undoable commands. The composite command splits
 * its toys into two groups. Point toys have their normal set by a nested SetPointNormalCommand,
 * and all other toys go to a nested SetDirectionCommand. A nested command is created only for a
 * group that has toys. Undo and Redo replay whichever nested commands Do created, then request a
 * dirt sweep. SetDirectionCommand records each toy's origin and direction when it is built and
 * changes only the direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Geometry;
using GARSALIA.Instruments;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDirectionOrPointNormalCommand : CommandBase
    {
        private readonly List<PhysicalToy> _toys;
        private readonly NUnitVector _newDirection;

        private List<ICommandBase> _cmds;
        /// <summary>
        /// These stay null when Do found no toys of that kind, which is how Undo and Redo know to
        /// skip them.
        /// </summary>
        private SetPointNormalCommand _setPtNormalCmd;
        private SetDirectionCommand _setDirectionCmd;

        public SetDirectionOrPointNormalCommand(IFacade facade, List<PhysicalToy> toys, NUnitVector newDirection) : base(facade)
        {
            _toys = toys;
            _newDirection = newDirection.MakeCopy();
        }

        public override async Task Do()
        {
            _cmds = new List<ICommandBase>();
            var pointToys = _toys.OfType<PointToy>();
            // Both queries are deferred, so each Any and ToList call below evaluates them again
            // against _toys.
            var otherPhysicalToys = _toys.Where(t => !(t is PointToy));

            if (pointToys.Any())
            {
                _setPtNormalCmd = new SetPointNormalCommand(Facade, pointToys, _newDirection);
                await DoNestedCommand(_setPtNormalCmd);
            }

            if (otherPhysicalToys.Any())
            {
                _setDirectionCmd = new SetDirectionCommand(Facade, otherPhysicalToys.ToList(), _newDirection);
                await DoNestedCommand(_setDirectionCmd);
            }

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            if (_setPtNormalCmd != null)
            {
                await _setPtNormalCmd.Undo();
            }
            if (_setDirectionCmd != null)
            {
                await _setDirectionCmd.Undo();
            }
            RequestDirtSweep();
        }

        /// <summary>
        /// Redo reuses the nested commands built by Do instead of building new ones, so each keeps
        /// the state it recorded.
        /// </summary>
        public override async Task Redo()
        {
            if (_setPtNormalCmd != null)
            {
                await _setPtNormalCmd.Redo();
            }
            if (_setDirectionCmd != null)
            {
                await _setDirectionCmd.Redo();
            }
            RequestDirtSweep();
        }

        public override string Description { get => Strings.Set_Direction; set { } }
    }

    public class SetDirectionCommand : CommandBase
    {
        private readonly List<PhysicalToy> _toys;
        private readonly NUnitVector _newDirection;

        /// <summary>
        /// Filled in the constructor, so the state restored is the state at construction time, not
        /// when Do runs. ToDictionary throws if the same toy appears twice in the list.
        /// </summary>
        private Dictionary<PhysicalToy, CachedOriginAndDirection> _previousValues = new Dictionary<PhysicalToy, CachedOriginAndDirection>();

        public override string Description { get; set; } = Strings.Set_Direction;

        public SetDirectionCommand(IFacade facade, List<PhysicalToy> toys, NUnitVector newDirection) : base(facade)
        {
            _toys = toys;
            _newDirection = newDirection.MakeCopy();
            _previousValues = _toys.ToDictionary(t => t, t => new CachedOriginAndDirection(t.GetDirection(), t.GetPosition()));
        }

        public override async Task Do()
        {
            foreach (var prev in _previousValues)
            {
                // The stored origin is reused, so only the z axis changes. Each toy is notified
                // separately, and a single dirt sweep follows the loop.
                prev.Key.Transform.SetOriginAndZAxis(prev.Value.Origin, _newDirection);
                Building.OnThingChangedAutoCancel(prev.Key);
            }
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            foreach(var prev in _previousValues)
            {
                prev.Key.Transform.SetOriginAndZAxis(prev.Value.Origin, prev.Value.Direction);
                Building.OnThingChangedAutoCancel(prev.Key);
            }
            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Holds a toy's direction and origin, read-only after construction. Both Do and Undo read from
    /// it.
    /// </summary>
    public class CachedOriginAndDirection
    {
        public NUnitVector Direction { get; }
        public NVector Origin { get; }
        public CachedOriginAndDirection(NUnitVector direction, NVector origin)
        {
            Direction = direction;
            Origin = origin;
        }
    }
}
