/*
 * Reverses the normal of each listed toy, posts the change, and gives the owning construction a
 * cosmetic refresh. Planar toys use their own reversal, and point toys reverse their Normal
 * directly. Do and Undo run the same pass, since a second reversal returns each normal to its
 * starting direction.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using _Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ReverseNormalCommand : CommandBase
    {
        public List<PhysicalToy> Toys { get; }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ReverseNormalCommand));

        public ReverseNormalCommand(IFacade facade, List<PhysicalToy> toys) : base(facade)
        {
            Toys = toys;
        }

        private void ReverseNormal(PhysicalToy toy)
        {
            // Planar is tested first, so a toy that is both planar and a point toy takes the
            // planar path.
            if (toy is IPlanar planarToy)
            {
                planarToy.ReverseNormalDirection();
            }
            else if(toy is PointToy pointToy)
            {
                pointToy.Normal.Reverse();
            }
            else
            {
                logger.Warn("'Reverse normals' was called on a non-IPlanar/non-Point toy!");
                // An unsupported toy only skips itself: the return leaves this helper, and the
                // caller's loop goes on to the next toy. Nothing is posted or refreshed for the
                // skipped toy.
                return;
            }
            PostChangesToToy(toy);
            // The owning construction gets a cosmetic refresh after the change.
            Facade.Building.OnToyCosmeticChange(toy.GetConstructionForWhichIAmTheNominalOrActual());
        }

        public override string Description
        {
            get { return _Strings.Reverse_Normal; }
            set { }
        }

        public override async Task Do()
        {
            foreach (var toy in Toys)
            {
                ReverseNormal(toy);
            }
        }

        public override async Task Undo()
        {
            foreach (var toy in Toys)
            {
                ReverseNormal(toy);
            }
        }
    }
}
