/*
 * A view model for a geometry construction GD&T bucket that adds nothing to ToyViewModel except a
 * hidden start and the input-bucket icon. Serialization passes straight through to the base class.
 */
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [System.Serializable]
    public class GeometryConstructionGDTBucketViewModel : ToyViewModel<GeometryConstructionGDTBucket>
    {
        protected GeometryConstructionGDTBucketViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Starts hidden, as the frame construction view model does.
        /// </summary>
        public GeometryConstructionGDTBucketViewModel(GeometryConstructionGDTBucket toy, IFacade facade)
            : base(toy, facade, VisibilityState.Hidden)
        {
        }

        public override string IconResource
        {
            get
            {
                return "InputBucketTreeIcon";
            }
        }
    }
}
