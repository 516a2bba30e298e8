/*
 * Script wrapper for a vector group's display settings: values are read from the view model's
 * settings, while setters write text or a selection into the group's bindable display controls.
 * IN_VectorGraphicType mirrors the two UI vector graphic types.
 */
using System;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Data
{
	public class IN_VectorGroup : IN_DataTyped<VectorGroupToyViewModel>
	{
		public IN_VectorGroup(VectorGroupToyViewModel toyVm) : base(toyVm) { }

		/// <summary>
		/// the factor by which to multiply the length of every vector in the vector group
		/// </summary>
		[Parameter("Magnification")]
		public double? Magnification
		{
			// Read-only here, so scripts cannot change the magnification through this wrapper.
			get { return ViewModel.VectorGroupSettings.Magnification; }
		}

		/// <summary>
		/// Gets/Sets the thickness of the rendered lines in pixels.
		/// </summary>
		[Parameter("Line Thickness")]
		public double? LineThickness
		{
			get { return ViewModel.VectorGroupSettings.LineThickness; }
			// A null value becomes an empty string, since ToString on an empty nullable double
			// returns "".
			set
			{
				(((VectorGroupBindable) ViewModel.VectorGroupBindable).LineThicknessDisplay as IntIterator).DisplayProperty
					.BindableText = value.ToString();
			}
		}

		/// <summary>
		/// Set the same way as LineThickness, by writing text into the spike radius display.
		/// </summary>
		[Parameter("Spike Radius")]
		public double? SpikeRadius
		{
			get { return ViewModel.VectorGroupSettings.SpikeRadius; }
			set
			{
				((VectorGroupBindable) ViewModel.VectorGroupBindable).SpikeRadiusDisplay.DisplayProperty.BindableText =
					value.ToString();
			}
		}

		public enum IN_VectorGraphicType
		{
			Line,

			Spike
		}

		[Parameter("Vector Graphic Type")]
		public IN_VectorGraphicType? VectorGraphicType
		{
			get
			{
				var vgt = ((VectorGroupBindable) ViewModel.VectorGroupBindable).GraphicTypeDisplay.CurrentSelection;
				var result = IN_VectorGraphicType.Line;
				// Any selection other than Line or Spike is reported as Line.
				switch (vgt)
				{
					case UI.Interfaces.Data.VectorGraphicType.Line:
						result = IN_VectorGraphicType.Line;
						break;
					case UI.Interfaces.Data.VectorGraphicType.Spike:
						result = IN_VectorGraphicType.Spike;
						break;
				}

				return result;
			}
			set
			{
				UI.Interfaces.Data.VectorGraphicType retType;
				switch (value)
				{
					// A null value falls through to default and selects Line.
					default:
					case IN_VectorGraphicType.Line:
						retType = UI.Interfaces.Data.VectorGraphicType.Line;
						break;
					case IN_VectorGraphicType.Spike:
						retType = UI.Interfaces.Data.VectorGraphicType.Spike;
						break;
				}

				((VectorGroupBindable) ViewModel.VectorGroupBindable).GraphicTypeDisplay.CurrentSelection = retType;
			}
		}
	}
}
