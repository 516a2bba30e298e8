/*
 * Drawing item that captures a view of the main graphics. A new instance copies the main graphic
 * settings and the main pane's current camera. The copying constructor takes settings from its
 * source through Set, and Detach drops the pane reference.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
	[Serializable]
	public class DrawingGraphicalViewToyViewModel : DrawingGraphicalBaseToyViewModel, IDetach
	{
		public DrawingGraphicalView TypedToy => (DrawingGraphicalView) Toy;


		#region Constructor
		protected DrawingGraphicalViewToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public DrawingGraphicalViewToyViewModel(DrawingGraphicalView toy, IFacade facade) : base(toy, facade)
		{
			// With no main graphics view, the camera starts from a default CameraState.
			GraphicSettings = new GraphicSettings((GraphicSettings)Facade.MainGraphicSettings) { CameraState = Facade.MainGraphicsViewModel?.GraphicsPaneViewModel.GraphicsPane.GetCameraState() ?? new GARSALIA.Graphics.CameraState() };
		}

		public DrawingGraphicalViewToyViewModel(DrawingGraphicalView toy, IFacade facade, DrawingGraphicalViewToyViewModel source) : base(toy, facade)
		{
			// Because the source is a drawing view, the base Set copies its GraphicSettings as
			// well.
			Set(source);
		}
		#endregion
		
		public override void InitializePositionAndSize()
		{ 
			if (Facade.MainGraphicsViewModel != null)
			{
				// Matches the main pane's size when there is one; otherwise the current Width and
				// Height are kept before centering.
				Width = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.Width;
				Height = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.Height;
			}
			CalculatePositionAndSize(UI.BusinessLogic.DisplayProperties.HorizontalAlignment.Center, VerticalAlignment.Center, true);
		}

		public void Detach()
		{
			_graphicsPaneViewModel = null; //no longer sensible to have a value
		}
		
        public override DrawingItemCopyContainer MakeCopy()
        {
	        // The new view model wraps the existing TypedToy; the copied toy is attached
	        // separately through the container.
	        var retval = new DrawingItemCopyContainer {ViewModel = new DrawingGraphicalViewToyViewModel(TypedToy, Facade, this)};

	        var toyCopy = new DrawingGraphicalView { Name = Toy.Name };
	        foreach (var child in Toy.Children)
		        toyCopy.AddChild(new Cubby(child.GetToy(), 0), true);

	        retval.Toy = toyCopy;
	        return retval;
        }
	}
}
