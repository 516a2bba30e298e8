/*
 * Adds to the base drawing item a link to a related items toy whose view model is exposed for
 * display and shared with copies.
 */
using GARSALIA.Data.Metrology;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Mapping;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
	[System.Serializable]
    public class DrawingItemWithToyViewModel : DrawingItemBaseToyViewModel
    {
        #region Construction / Destruction

        protected DrawingItemWithToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override string IconResource => "DrawingIcon";

        public DrawingItemWithToyViewModel(DrawingItemWithToy toy, IFacade facade) 
            : base(toy, facade)
        {
        }

        /// <summary>
        /// The base constructor first runs default z-order and placement. Set then overwrites these
        /// with the source's values, so here the copied ZIndex is kept.
        /// </summary>
        public DrawingItemWithToyViewModel(DrawingItemWithToy toy, IFacade facade, DrawingItemWithToyViewModel source)
            : base(toy, facade)
        {
            Set(source);
        }

        /// <summary>
        /// Returns null until the items toy is wrapped. In that case it registers a callback that
        /// requests a refresh of this view model, so the binding reads the property again later.
        /// </summary>
        public IToyViewModel ItemToyViewModel
        {
            get
            {
                var itemsToy = (Toy as DrawingItemWithToy)?.GetItemsToy();
                if (itemsToy == null)
                    return null;
                var toyVm = Facade.ViewModelForToy(itemsToy);
                if (toyVm == null)
                {
                    Facade.OnToyWrapped(itemsToy, toyVm2 =>
                    {
                        Facade.RequestRefresh(this);
                    });
                }
                return toyVm;
            }
        }
        #endregion Construction/Destruction


        /// <summary>
        /// The copied toy keeps the original's name and is linked to the same items toy object as
        /// the original.
        /// </summary>
        public override DrawingItemCopyContainer MakeCopy()
        {
            DrawingItemCopyContainer container = new DrawingItemCopyContainer
            {
                ViewModel = new DrawingItemWithToyViewModel((Toy as DrawingItemWithToy), Facade, this)
            };

            var toy = new DrawingItemWithToy {Name = Toy.Name};
            toy.SetItemsToy((Toy as DrawingItemWithToy)?.GetItemsToy());
            container.Toy = toy;

            return container;
        }
    }
}
