/*
 * Picks the view model class for a construction from the runtime type of its current behavior, and
 * hands each one the facade and the construction. The result is returned as object, so callers
 * cast it. A static set of construction methods is kept for the actions panel alongside the
 * factory.
 */
using System.Collections.Generic;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.ViewModels.Behaviors
{
	public static class ConstructionBehaviorViewModelFactory
	{
		/// <summary>
		/// Methods listed here are not skipped in the actions panel: those that make the feature from what is measured
		/// into it (points or a scanned cloud), and Auto, which picks the method from the inputs once measured.
		/// </summary>
		public static readonly HashSet<ConstructionMethod> ConstructionMethodsThatDontSkipInActionsPanel = new HashSet<ConstructionMethod>
		{
			ConstructionMethod.Auto,
			ConstructionMethod.FitToPoints,
			ConstructionMethod.SinglePoint,
			ConstructionMethod.SinglePointCircle,
			ConstructionMethod.FitToCloud,
			ConstructionMethod.ExtractFromCloud
		};

		public static object WrapBehavior(IFacade facade, Construction toy)
		{
			// A null or disconnected construction gets no view model, so callers must handle a
			// null result.
			if (toy == null || toy.IsDisconnected())
				return null;

			var behavior = toy.GetActualBehavior();

			// Type patterns are tried top to bottom, so a behavior matching more than one case
			// gets the first. A more derived behavior type must be listed above its base type.
			switch (behavior)
			{
				case CircleBehavior circle:
					return new CircleBehaviorViewModel(circle, facade, toy);
				case ConeBehavior cone:
					return new ConeBehaviorViewModel(cone, facade, toy);
				case CylinderBehavior cylinder:
					return new CylinderBehaviorViewModel(cylinder, facade, toy);
				case EllipseBehavior ellipse:
					return new EllipseBehaviorViewModel(ellipse, facade, toy);
				case LineBehavior line:
					return new LineBehaviorViewModel(line, facade, toy);
				case ParaboloidBehavior paraboloid:
					return new ParaboloidBehaviorViewModel(paraboloid, facade, toy);
				case PlaneBehavior place:
					return new PlaneBehaviorViewModel(place, facade, toy);
				case SlotBehavior slot:
					return new SlotBehaviorViewModel(slot, facade, toy);
				case SphereBehavior sphere:
					return new SphereBehaviorViewModel(sphere, facade, toy);
				case TorusBehavior torus:
					return new TorusBehaviorViewModel(torus, facade, toy);
				case AutoFeatureBehavior auto:
					return new AutoBehaviorViewModel(auto, facade, toy);
				case PointBehavior pointFeature:
					return new PointBehaviorViewModel(pointFeature, facade, toy);
				case PointGroupBehavior pointGroup:
					return new PointGroupBehaviorViewModel(pointGroup, facade, toy);
				case CADFeatureBehavior cadFeature:
					return new CADFeatureBehaviorViewModel(cadFeature, facade, toy);
				case UnknownBehavior unknown:
					return new UnknownBehaviorViewModel(unknown, facade, toy);
				default:
					// Any other behavior type falls through to the generic wrapper. A null
					// behavior also lands here, because type patterns never match null.
					return new GenericConstructionBehaviorViewModel(behavior, facade, toy);
			}
		}
	}
}
