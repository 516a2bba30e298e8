/*
 * Flips the direction of each stored toy and posts each change. Do and Undo run the same flip,
 * because reversing twice gives back the original direction. The toy list is fixed when the
 * command is built and both operations use it.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using _Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ReverseDirectionCommand : CommandBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ReverseDirectionCommand));

        public readonly List<PhysicalToy> Toys;

        public ReverseDirectionCommand(IFacade facade, IEnumerable<PhysicalToy> toys) : base(facade)
        {
            // A List argument is kept as the same instance rather than copied, so later changes
            // the caller makes to that list are seen by Do and Undo. Any other sequence is
            // materialized once here.
            Toys = toys as List<PhysicalToy> ?? toys.ToList();
        }

        public ReverseDirectionCommand(IFacade facade, PhysicalToy toy) : base(facade)
        {
            Toys = toy.YieldList();
        }

        private void ReverseDirection()
        {
            foreach (var toy in Toys)
            {
                var directionalToy = toy as IDirection;
                if (directionalToy == null)
                {
                    logger.Warn($"'{nameof(ReverseDirectionCommand)}' was called on a non-directional toy!");
                    // The return ends the whole loop. Toys after the first non-directional one are
                    // left unchanged, while toys before it have already been reversed and posted.
                    return;
                }
                directionalToy.ReverseDirection();
                PostChangesToToy(toy);
            }
        }

        public override string Description
        {
            // The name comes from localized strings, and the setter discards any value assigned.
            get { return _Strings.Reverse_Direction; }
            set {}
        }

        public override async Task Do()
        {
            ReverseDirection();
        }

        public override async Task Undo()
        {
            ReverseDirection();
        }
    }
}
