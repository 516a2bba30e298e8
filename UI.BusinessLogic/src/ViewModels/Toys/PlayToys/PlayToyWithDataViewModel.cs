/*
 * Abstract intermediate view model for play toys with data. It passes serialization data and
 * construction arguments straight to PlayToyViewModel and adds no state of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public abstract class PlayToyWithDataViewModel<T> : PlayToyViewModel<T> where T : PlayToy
    {
        /// <summary>
        /// Adds no keys of its own; everything is written by the base.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected PlayToyWithDataViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
        protected PlayToyWithDataViewModel(T toy, IFacade facade) : base(toy, facade)
        {
        }
    }
}
