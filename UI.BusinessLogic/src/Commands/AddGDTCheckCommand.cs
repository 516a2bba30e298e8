/*
 * Adds a GD&T check toy under the GDT bucket of a metrology building toy, and creates that bucket
 * first when it is missing. Do records which cubbies it created, so Undo can delete exactly those
 * through a nested DeleteCommand. Later undo and redo cycles reuse that same delete command by
 * calling its Redo and Undo. When the holder is a geometry construction, the check's zone type is
 * preset from the construction's behavior before the toy is added.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Commands
{
	public class AddGDTCheckCommand : CommandBase
	{
		private DeleteCommand _deleteCmd;
		/// <summary>
		/// Cubby made for the check toy in Do; every Undo deletes it.
		/// </summary>
		private Cubby _cubbyCreated;

		/// <summary>
		/// Set only when Do had to create the GDT bucket, so that Undo removes the bucket too; it
		/// is null when the bucket already existed.
		/// </summary>
		private Cubby _gdtBucketCreated;

		public AddGDTCheckCommand(IFacade facade, GDTCheckToy checkToy, IGDTBucket gdtBucketHolder) : base(facade)
		{
			CheckToy = checkToy;
			GdtBucketHolder = gdtBucketHolder;
		}

		private GDTCheckToy CheckToy { get; }
		private IGDTBucket GdtBucketHolder { get; }

		public override async Task Do()
		{
			var mbto = GdtBucketHolder as MetrologyBuildingToy;
			if (mbto == null)
			{
				// Only a metrology building toy can receive the bucket, so any other holder stops
				// the command before anything is changed.
				throw new System.InvalidOperationException();
			}

			var result = await GetOrAddInputBucketSynchronously(mbto, PrescribedChild.GdtBucket);
			var gdtCubby = result.Item1;
			_gdtBucketCreated = result.wasCreated ? gdtCubby : null;

			// Holders that are not geometry constructions leave the check toy's zone type as it
			// already is.
			switch (GdtBucketHolder)
			{
				case GeometryConstruction gc:
					AddGDTCheckCommand.SetDefaultZoneTypeBasedOnBehavior(CheckToy, gc.Behavior);
					break;
			}

			_cubbyCreated = Facade.Building.AddToy(gdtCubby, CheckToy.DescriptiveName, CheckToy);

			if (CheckToy.HasCrossSectionCriteria)
			{
				// The tolerance comes from the current GDT settings profile and is applied as a
				// nested command, so it is undone along with this one.
				var cmd = new SetGDTCrossSectionCriteriaToleranceCommand(Facade, new[] { CheckToy }.ToList(), OverwriteSettingsProfile<GDTSettings>.Instance.CrossSectionCriteriaTolerance);
				await DoNestedCommand(cmd);
			}

			PostChangesToToy(CheckToy, true, true);
		}

		public override async Task Undo()
		{
			// The first undo builds the delete command. On later undos, after a redo has reverted
			// the deletion, its Redo deletes the same cubbies again.
			if (_deleteCmd == null)
			{
				var cubiesToDelete = new[] { _cubbyCreated }.ToList();
				if (_gdtBucketCreated != null)
				{
					cubiesToDelete.Add(_gdtBucketCreated);
				}

				_deleteCmd = new DeleteCommand(Facade, cubiesToDelete, DeletionMode.Default);
				await DoNestedCommand(_deleteCmd);
			}
			else
			{
				await _deleteCmd.Redo();
			}

			PostChangesToToy(CheckToy, true, true);
		}

		public override async Task Redo()
		{
			// Relies on Undo having run first, since _deleteCmd is created there; reverting the
			// deletion brings back the check and any bucket that Do created.
			await _deleteCmd.Undo();
			PostChangesToToy(CheckToy, true, true);
		}

		public override string Description { get; set; }

		protected override void OnDispose()
		{
			base.OnDispose();

			_deleteCmd?.Dispose();
		}

		/// <summary>
		/// Picks a zone type from the construction's shape. For a true position check, a sphere
		/// gives Spherical, a cylinder gives Cylindrical, and any behavior not listed, such as a
		/// plane, gives Planar. Check types not matched here keep their zone type.
		/// </summary>
		public static void SetDefaultZoneTypeBasedOnBehavior(GDTCheckToy checkToy, ConstructionBehavior behavior)
		{
			switch (checkToy)
			{
				case GDTCheckStraightnessToy straightnessToy:
					if (behavior is ConeBehavior || behavior is CylinderBehavior || behavior is LineBehavior)
					{
						straightnessToy.ZoneType = GARSALIA.GDT.GDTStraightnessZoneType.Cylindrical;
					}
					else
					{
						// Straightness sends circles and ellipses to Surface, unlike the
						// orientation and true position cases below, which treat them as
						// Cylindrical.
						straightnessToy.ZoneType = GARSALIA.GDT.GDTStraightnessZoneType.Surface;
					}

					break;
				case GDTCheckOrientationToy orientationToy:
					if (behavior is ConeBehavior || behavior is CylinderBehavior || behavior is LineBehavior || behavior is CircleBehavior || behavior is EllipseBehavior)
					{
						orientationToy.ZoneType = GARSALIA.GDT.GDTOrientationZoneType.Cylindrical;
					}
					else
					{
						orientationToy.ZoneType = GARSALIA.GDT.GDTOrientationZoneType.Planar;
					}

					break;
				case GDTCheckTruePositionToy trueposToy:
					if (behavior is ConeBehavior || behavior is CylinderBehavior || behavior is LineBehavior || behavior is CircleBehavior || behavior is EllipseBehavior)
					{
						trueposToy.ZoneType = GARSALIA.GDT.GDTTruePositionZoneType.Cylindrical;
					}
					else if (behavior is SphereBehavior)
					{
						trueposToy.ZoneType = GARSALIA.GDT.GDTTruePositionZoneType.Spherical;
					}
					else
					{
						trueposToy.ZoneType = GARSALIA.GDT.GDTTruePositionZoneType.Planar;
					}

					break;
				case GDTCheckCompositeTruePositionToy composite:
					if (behavior is ConeBehavior || behavior is CylinderBehavior || behavior is LineBehavior || behavior is CircleBehavior || behavior is EllipseBehavior)
					{
						composite.ZoneType = GARSALIA.GDT.GDTTruePositionZoneType.Cylindrical;
					}
					else if (behavior is SphereBehavior)
					{
						composite.ZoneType = GARSALIA.GDT.GDTTruePositionZoneType.Spherical;
					}
					else
					{
						composite.ZoneType = GARSALIA.GDT.GDTTruePositionZoneType.Planar;
					}

					break;
			}
		}
	}
}
