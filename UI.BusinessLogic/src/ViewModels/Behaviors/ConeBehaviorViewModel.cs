/*
 * Exposes a ConeBehavior to the UI through the generic geometry construction base and extends the
 * base default criteria with cone entries, while constructors and serialization hand everything to
 * the base.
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
	public class ConeBehaviorViewModel : GeometryConstructionBehaviorViewModel<ConeBehavior>
	{
		/// <summary>
		/// Deserialization constructor the formatter calls; it adds nothing, so all restored state
		/// comes from the base.
		/// </summary>
		protected ConeBehaviorViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

		[System.Security.Permissions.SecurityPermission(
			System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public ConeBehaviorViewModel(ConeBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }

		public override GarsaliaThreadSafeDictionary<Type, bool> GetDefaultCriteria()
		{
			// Same base-plus-add pattern as the circle model, with cone angle in place of diameter
			// and radius.
			var crits = base.GetDefaultCriteria();
            crits.Add(Type.Circularity, true);
            crits.Add(Type.Cylindricity, true);
            crits.Add(Type.Concentricity, true);
            crits.Add(Type.IncludedAngle, true);
			// The dictionary returned is the base's own result with four entries added, each set
			// to true.
			return crits;
		}
	}
}
