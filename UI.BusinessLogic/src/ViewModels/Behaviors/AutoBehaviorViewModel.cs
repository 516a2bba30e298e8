/*
 * Wraps an AutoFeatureBehavior in the shared geometry-construction behavior view model. It adds no
 * state or logic of its own, so construction and serialization both go straight to the base class.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Behaviors
{
	[Serializable]
	public class AutoBehaviorViewModel : GeometryConstructionBehaviorViewModel<AutoFeatureBehavior>
	{
		public AutoBehaviorViewModel(AutoFeatureBehavior behavior, IFacade facade, Construction toy)
			: base(behavior, facade, toy)
		{
		}

		protected AutoBehaviorViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

		[System.Security.Permissions.SecurityPermission(
			System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Nothing is written beyond the base data, so the protected constructor above reads
			// back exactly what the base stored.
			base.GetObjectData(info, context);
		}
	}
}
