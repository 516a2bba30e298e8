/*
 * Shows a CalloutToy in the UI and exposes the building toy returned by the toy's GetData as its
 * data toy. Besides the constructors for a toy with a facade and for deserialization, it has a
 * copy constructor that passes the source to the base. It serializes nothing of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Graphics;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class PointReducibleCalloutViewModel : CalloutToyViewModelBase

    {
        public PointReducibleCalloutViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public PointReducibleCalloutViewModel(CalloutToy toy, IFacade facade) :
            base(toy, facade)
        {
        }

        public PointReducibleCalloutViewModel(PointReducibleCalloutViewModel source) : 
            base(source)
        {
        }

        /// <summary>
        /// This is evaluated on every read, so it reflects the callout's current data rather than a
        /// cached value.
        /// </summary>
        public override MetrologyBuildingToy DataToy  => Toy.GetData();
        
    }
}
