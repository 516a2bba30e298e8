/*
 * Binds a PointGroupBehavior to the UI through the generic geometry construction base; both
 * constructors and GetObjectData delegate straight to the base, so criteria handling and
 * serialization are inherited unchanged.
 */
using System;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using System.Runtime.Serialization;
using GARSALIA.Core;

namespace UI.BusinessLogic.ViewModels.Behaviors
{
	/// <summary>
	/// Point group wrapper that adds no default criteria and no serialized state beyond the base.
	/// </summary>
	[Serializable]
	public class PointGroupBehaviorViewModel : GeometryConstructionBehaviorViewModel<PointGroupBehavior>
	{
		protected PointGroupBehaviorViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

		[System.Security.Permissions.SecurityPermission(
			System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Arguments pass to the base as given; no checks are made here.
		/// </summary>
		public PointGroupBehaviorViewModel(PointGroupBehavior behavior, IFacade facade, Construction toy) : base(
			behavior, facade, toy) { }
	}
}
