/*
 * Exposes a regional callout's region radius through the drawing callout view model, when the
 * inner callout view model is of the regional kind.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
	[Serializable]
	public class DrawingRegionalCalloutToyViewModel : DrawingCalloutToyViewModel
	{
		#region Construction / Destruction

		protected DrawingRegionalCalloutToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DrawingRegionalCalloutToyViewModel(DrawingCallout toy, IFacade facade) : base(toy, facade)
		{
		}

		/// <summary>
		/// Builds the copy on the source's own toy and facade, then copies geometry with Set.
		/// </summary>
		public DrawingRegionalCalloutToyViewModel(DrawingRegionalCalloutToyViewModel source)
			: base((DrawingCallout) source.Toy, source.Facade)
		{
			Set(source);
		}

		private CalloutRegionalValueToyViewModel RegionalCalloutVm => CalloutVm as CalloutRegionalValueToyViewModel;

		/// <summary>
		/// Null when the callout view model is not the regional type or is missing.
		/// </summary>
		[Property(Order = 2, PreferedTemplate = "UpDownLabelLeft")]
		public LengthIterator RegionRadius => RegionalCalloutVm?.RegionRadius;

		#endregion Construction/Destruction
	}
}
