/*
 * Gives a toy of unknown kind a view model that adds only its own icon key to the physical-toy
 * base. Its serialization constructor and GetObjectData simply pass through to the base, so no
 * extra state is written or read, and all behaviour comes from PhysicalToyViewModel.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class UnknownToyViewModel : PhysicalToyViewModel<UnknownToy>
    {

        #region Constructors

        protected UnknownToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public UnknownToyViewModel(UnknownToy toy, IFacade facade) : base(toy, facade)
        {
        }


        #endregion

        #region Properties

        #region ToyPanelXaml

        public override string IconResource => "UnknownFeatureTreeIcon";

        #endregion  

        #endregion  
    }
}
