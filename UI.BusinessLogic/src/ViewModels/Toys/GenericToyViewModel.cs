/*
 * A view model for a toy of any type that adds no properties, starts hidden and shows the blank
 * icon.
 */
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [System.Serializable]
    public class GenericToyViewModel : ToyViewModel<Toy>
    {
        protected GenericToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
            {
            }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Takes the base Toy type, so any toy can be wrapped; the only choices made here are the
        /// hidden start and the icon.
        /// </summary>
        public GenericToyViewModel(Toy genericToy, IFacade facade)
            : base(genericToy, facade, VisibilityState.Hidden)
        {
        }

        public override string IconResource
        {
            get
            {
                return "Blank";
            }
        }
    }
}
