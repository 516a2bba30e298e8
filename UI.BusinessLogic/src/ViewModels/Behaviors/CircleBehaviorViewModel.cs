/*
 * Wraps a CircleBehavior in the shared geometry-construction behavior view model. Construction and
 * serialization go straight to the base class. The only added logic extends the base default
 * criteria with circle-related ones.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using Type = GARSALIA.Data.Metrology.Criteria.Type;

namespace UI.BusinessLogic.ViewModels.Behaviors
{
	[Serializable]
	public class CircleBehaviorViewModel : GeometryConstructionBehaviorViewModel<CircleBehavior>
	{
		protected CircleBehaviorViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

		[System.Security.Permissions.SecurityPermission(
			System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public CircleBehaviorViewModel(CircleBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }

		public override GarsaliaThreadSafeDictionary<Type, bool> GetDefaultCriteria()
		{
			// Starts from the base defaults and enables five more criteria on that same
			// dictionary. A circle therefore offers the common checks plus circularity,
			// cylindricity, concentricity, diameter and radius by default.
			var crits = base.GetDefaultCriteria();
            crits.Add(Type.Circularity, true);
            crits.Add(Type.Cylindricity, true);
            crits.Add(Type.Concentricity, true);
            crits.Add(Type.Diameter, true);
            crits.Add(Type.Radius, true);
            return crits;
		}
	}
}
