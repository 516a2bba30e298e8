/*
 * Moves the second end point of a cylinder toy or line toy to a new coordinate, leaving the first
 * end point where it is. Undo restores the end coordinate read when the command was constructed.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetEndCoordinateCommand : CommandBase
    {
        private readonly NVector previousValue;
        private readonly PhysicalToy toy;
        private readonly NVector newValue;

        public override string Description { get; set; } = Strings.Set_End_Coordinate;

        public SetEndCoordinateCommand(IFacade facade, PhysicalToy toy, NVector newValue) : base(facade)
        {
            this.toy = toy;
            this.newValue = newValue;
            previousValue = toy.GetEndCoordinate();
        }

        public override async Task Do()
        {
            SetCoordinate(newValue);
        }

        public override async Task Undo()
        {
            SetCoordinate(previousValue);
        }

        /// <summary>
        /// Shared by Do and Undo. The current end points are read only to recover p1, and p2 is
        /// replaced by value. A toy that is neither a CylinderToy nor a LineToy throws
        /// NotImplementedException before any change is posted.
        /// </summary>
        private void SetCoordinate(NVector value)
        {
            NVector p1;
            NVector p2;
            if (toy is CylinderToy)
            {
                var cylinder = toy.GetGeometry() as GARSALIA.Geometry.Cylinder;
                cylinder.GetEndPoints(out p1, out p2);
                cylinder.SetEndPoints(p1, value);
            }
            else if (toy is LineToy)
            {
                var line = toy.GetGeometry() as GARSALIA.Geometry.Line;
                line.GetEndPoints(out p1, out p2);
                line.Set(p1, value);
            }
            else
            {
                throw new NotImplementedException();
            }
            PostChangesToToy(toy);
        }
    }
}
