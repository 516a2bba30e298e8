/*
 * Wraps a CADFeatureBehavior in the shared geometry-construction behavior view model. Construction
 * and serialization go straight to the base class. The default criteria are the base defaults with
 * nothing added.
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
    public class CADFeatureBehaviorViewModel : GeometryConstructionBehaviorViewModel<CADFeatureBehavior>
    {
        protected CADFeatureBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public CADFeatureBehaviorViewModel(CADFeatureBehavior behavior, IFacade facade, Construction toy) : base(
            behavior, facade, toy)
        {
        }

        public override GarsaliaThreadSafeDictionary<Type, bool> GetDefaultCriteria()
        {
            // Returns the base defaults unchanged, so a CAD feature gets no shape-specific
            // criteria, unlike the circle view model, which adds its own on top.
            return base.GetDefaultCriteria();
        }
    }
}
