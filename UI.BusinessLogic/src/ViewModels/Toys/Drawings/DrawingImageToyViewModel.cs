/*
 * Drawing item that shows an image, with no state of its own beyond the base class. Serialization
 * and copying of view state are delegated to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
	[Serializable]
	public class DrawingImageToyViewModel : DrawingItemBaseToyViewModel
	{
		#region Constructor
		protected DrawingImageToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
		#endregion
		public override string IconResource => "DrawingIcon";
		public DrawingImageToyViewModel(DrawingImage toy, IFacade facade) : base(toy, facade)
		{
		}

		public DrawingImageToyViewModel(DrawingImage toy, IFacade facade, DrawingImageToyViewModel source) : base(toy, facade)
		{
			// Set copies the source view model's state onto this new instance.
			Set(source);
		}

        public override DrawingItemCopyContainer MakeCopy()
        {
	       // The copy container pairs a view model cloned from this one with a fresh DrawingImage
	       // that carries only the name.
	       var retval = new DrawingItemCopyContainer {ViewModel = new DrawingImageToyViewModel(Toy as DrawingImage, Facade, this)};
	       retval.Toy = new DrawingImage { Name = Toy.Name};
	       return retval;
       }
	}
}
