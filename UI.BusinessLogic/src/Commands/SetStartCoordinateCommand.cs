using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{

	/// <summary>
	/// Command to set the start coordinate of a cylinder or line toy.
	/// </summary>
	public class SetStartCoordinateCommand : CommandBase
	{
		private readonly NVector previousValue;

		private readonly PhysicalToy toy;

		private readonly NVector newValue;

		/// <summary>
		/// Create a SetStartCoordinateCommand for the given toy and new start coordinate.
		/// </summary>
		/// <param name="facade"></param>
		/// <param name="toy"></param>
		/// <param name="newValue"></param>
		public SetStartCoordinateCommand(IFacade facade, PhysicalToy toy, NVector newValue) : base(facade)
		{
			this.toy = toy;
			this.newValue = newValue;
			// Taken at construction, so undo returns to the start point as it was when the command
			// was created.
			this.previousValue = toy.GetBeginCoordinate();
		}

		#region Command Members

		public override string Description { get => Strings.Set_Start_Coordinate; set { } }


		/// <summary>
		/// Do the command
		/// </summary>
		public override async Task Do() => SetCoordinate(newValue);

		/// <summary>
		/// Undo the command
		/// </summary>
		public override async Task Undo() => SetCoordinate(previousValue);

		#endregion


		/// <summary>
		/// Update logic.
		/// </summary>
		/// <param name="value">the value to apply</param>
		private void SetCoordinate(NVector value)
		{
			NVector startPoint, endPoint;

			if (this.toy is CylinderToy)
			{
				var cyl = this.toy.GetGeometry() as GARSALIA.Geometry.Cylinder;
				// Only the start is replaced; the existing end point is read back and kept
				// unchanged.
				cyl.GetEndPoints(out startPoint, out endPoint);
				cyl.SetEndPoints(value, endPoint);
			}
			else if (this.toy is LineToy)
			{
				var line = this.toy.GetGeometry() as GARSALIA.Geometry.Line;
				line.GetEndPoints(out startPoint, out endPoint);
				line.Set(value, endPoint);
			}
			else
			{
				// Only cylinders and lines have a start coordinate here; any other toy type
				// throws.
				throw new NotImplementedException();
			}

			// Posted once after either branch so dependants recompute from the new geometry.
			PostChangesToToy(this.toy);
		}

	}
}
