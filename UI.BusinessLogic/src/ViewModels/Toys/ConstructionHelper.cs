/*
 * Maps construction behaviors to the choices and icon names the UI shows for them, and copies a
 * selection of cubbies into a construction. UserSwappableBehaviors feeds both IsUserSwappable and
 * the geometry picker, which match entries by runtime type. IconResourceForBehavior picks an icon
 * from the behavior's type and, for points and slots, from their settings. EvaluatesToMethod is
 * the shared test behind the icon, fit-type and cloud-input checks, and counts either the desired
 * or the last construction method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    public static class ConstructionHelper
    {
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ConstructionHelper));

		/// <summary>
		/// Every entry but the last wraps a construction behavior; the last wraps a PointGroupToy
		/// and supplies its own display name.
		/// </summary>
		public static readonly List<SwappableBehavior> UserSwappableBehaviors = new List<SwappableBehavior>
		{
			new SwappableBehavior(new AutoFeatureBehavior()),
			new SwappableBehavior(new PointBehavior()),
			new SwappableBehavior(new LineBehavior()),
			new SwappableBehavior(new PlaneBehavior()),
			new SwappableBehavior(new CircleBehavior()),
			new SwappableBehavior(new SlotBehavior()),
			new SwappableBehavior(new EllipseBehavior()),
			new SwappableBehavior(new CylinderBehavior()),
			new SwappableBehavior(new SphereBehavior()),
			new SwappableBehavior(new ConeBehavior()),
			new SwappableBehavior(new TorusBehavior()),
			new SwappableBehavior(new ParaboloidBehavior()),
			new SwappableBehavior(new PointGroupToy(), () => Strings.Point_Group),
		};

		public static bool IsUserSwappable(ConstructionBehavior beh)
		{
			// Compares each entry's Type with the exact runtime type of beh, so a derived type
			// only matches if it has its own entry.
			return UserSwappableBehaviors.Any(b => b.Type == beh.GetType());
		}

		public static bool IsStickyBehavior(ConstructionBehavior beh)
		{
			// Uses is checks, so derived types also count; the set is the swappable list without
			// the point-group entry.
			return (beh is AutoFeatureBehavior
				|| beh is CircleBehavior
				|| beh is ConeBehavior
				|| beh is CylinderBehavior
				|| beh is EllipseBehavior
				|| beh is LineBehavior
				|| beh is ParaboloidBehavior
				|| beh is PlaneBehavior
				|| beh is PointBehavior
				|| beh is SlotBehavior
				|| beh is SphereBehavior
				|| beh is TorusBehavior
			);
		}

		public static string IconResourceForBehavior(ConstructionBehavior beh)
		{
			// The first matching test wins, so a type that passes several tests gets the earlier
			// icon, and GuidePointBehavior is tested before PointBehavior; a type that matches no
			// test falls through to UndefinedIcon.
			if (beh is CircleBehavior)
				return "CircleFeatureIcon";
			else if (beh is ConeBehavior)
				return "ConeFeatureIcon";
			else if (beh is CylinderBehavior)
				return "CylinderFeatureIcon";
			else if (beh is DimensionBehaviorAngle)
				return "AngularDimensionFeatureIcon";
			else if (beh is DimensionBehaviorLength)
				return "LinearDimensionFeatureIcon";
			else if (beh is EllipseBehavior)
				return "EllipseFeatureIcon";
			else if (beh is LineBehavior)
				return "LineFeatureIcon";
			else if (beh is ParaboloidBehavior)
				return "ParaboloidFeatureIcon";
			else if (beh is PlaneBehavior)
				return "PlaneFeatureIcon";
			else if (beh is GuidePointBehavior)
				return "GuidePointIcon";
			else if (beh is PointBehavior)
			{
				var point = beh as PointBehavior;
				
				// A point whose desired or last method is FitToPoints is shown as an averaged
				// point.
				if (point.EvaluatesToMethod(ConstructionMethod.FitToPoints))
				{
					return "AveragePointFeatureIcon";
				}
				
				return "PointFeatureIcon";
			}
			else if (beh is SlotBehavior)
			{
				var slot = beh as SlotBehavior;
				// Every slot type other than Round gets the square icon, not only square slots.
				if (slot.TypedSettings.SlotType != Slot.TypeOfSlot.Round)
				{
					return "SquareSlotFeatureIcon";
				}
				
				return "RoundSlotFeatureIcon";
			}
			else if (beh is SphereBehavior)
				return "SphereFeatureIcon";
			else if (beh is TorusBehavior)
				return "TorusFeatureIcon";
			else if (beh is CADFeatureBehavior)
				return "SurfaceFeatureIcon";
			else if (beh is UnknownBehavior)
				return "SmartFeatureIcon";
			else if (beh is AutoFeatureBehavior)
				return "SmartFeatureIcon";
			else if (beh is FrameWizardBehavior)
				return "FrameFeatureIcon";
			else
				return "UndefinedIcon";
		}

		/// <summary>
		/// Puts the selected items in new construction if applicable.
		/// If all the selected items belong to a single valid construction (the parent construction of all cubbies selected),
		/// then take the selected child nodes and put them in the input bucket for the construction,
		/// Then the construction won't be copied in
		/// </summary>
		/// <param name="selected">The selected.</param>
		/// <param name="destinationToy">The destination toy.</param>
		public static async Task PutSelectedItemsInNewConstructionIfApplicable(List<GARSALIA.Data.Framework.Cubby> selected, Toy destinationToy, IFacade facade)
		{
			// A null destination, or a null or empty selection, leaves everything unchanged.
			if (destinationToy == null || selected == null || selected.Count == 0) { return; }

			var construction = destinationToy as Construction;
			// A construction with more than one input bucket is left untouched; destinations that
			// are not constructions pass this check.
			if (construction != null && !construction.HasSingleInputBucket()) { return; }

			var toPaste = selected;
			// Whenever we paste, we remove the construction if its result is also present.
			MetrologyBuilding.RemoveConstructionIfItsResultIsAlsoPresent(toPaste);
		    if (destinationToy is IComputable computableToy)
		    {
		        // A computable destination is swapped for the child toy of its first prescribed
		        // input, so the copies land in that input rather than on the toy itself.
		        destinationToy = computableToy.GetPrescribedChildsToy(computableToy.GetPrescribedInputs()[0]);
		    }
            //copy to new position
            var result = facade.Building.CopyCubbies(toPaste, destinationToy, out var _);
			// A failed copy is only logged; the method still completes normally and the caller
			// sees no error.
			if (!result.success)
			{
				logger.Error($"Copy Cubby error while copying to: {destinationToy}");
			}
		}

		
		public static bool EvaluatesToMethod(this ConstructionBehavior behavior, ConstructionMethod constructionMethod)
		{
	        // True when either method matches; for example, desired FitToCloud with last
	        // FitToPoints evaluates to both methods.
	        return behavior.DesiredConstructionMethod == constructionMethod || behavior.LastConstructionMethod == constructionMethod;
		}

		public static bool IsFitTypeVisible(this ConstructionBehavior behavior)
		{
			return behavior.EvaluatesToMethod(ConstructionMethod.FitToPoints);
		}

		public static bool IsVectorGroupCreationValid(this ConstructionMethod method)
		{
			// Only the two fitting methods allow a vector group to be created.
			return (method == ConstructionMethod.FitToPoints || method == ConstructionMethod.FitToCloud);
		}
	}
}
