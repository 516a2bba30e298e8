/*
 * Holds four lighting parameters as doubles on a visual item. They are copied in from a data Light
 * when loading, written back to a data Light in Convert, and overwritten by name when a property
 * change arrives.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;
using System;

namespace FennoVan.Backend.Model.Lights
{
	[TypeMapping(typeof(FennoVan.Core.Data.Lights.Light))]
	public class Light : VisualItem
	{
		private double _attenuation;
		private double _diffuse;
		private double _specular;
		private double _intensity;

		internal Light(IModelManager modelManager) : base(modelManager)
		{
		}

		internal Light(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
		{
			// Any other item type leaves all four values at the double default of 0; the base
			// constructor has already run either way.
			if (!(item is FennoVan.Core.Data.Lights.Light light)) return;

			_attenuation = light.Attenuation;
			_diffuse = light.Diffuse;
			_specular = light.Specular;
			_intensity = light.Intensity;
		}

		public override string DefaultName { get; } = "Light";

		public double Attenuation { get => _attenuation; set => Set(ref _attenuation, value); }
		public double Diffuse { get => _diffuse; set => Set(ref _diffuse, value); }
		public double Specular { get => _specular; set => Set(ref _specular, value); }
		public double Intensity { get => _intensity; set => Set(ref _intensity, value); }

		public override FennoVan.Core.Data.GraphicLayer Layer { get; } = FennoVan.Core.Data.GraphicLayer.Lights;

		internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
		{
			// The four values go onto the data item before the base conversion runs; for any other
			// data type only the base part is written.
			if (item is FennoVan.Core.Data.Lights.Light light)
			{
				light.Attenuation = Attenuation;
				light.Diffuse = Diffuse;
				light.Specular = Specular;
				light.Intensity = Intensity;
			}
			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case nameof(Attenuation):
					// The cast unboxes, so newValue must be a boxed double: a boxed int 1 would
					// throw InvalidCastException rather than convert to 1.0.
					_attenuation = (double)newValue;
					break;
				case nameof(Diffuse):
					_diffuse = (double)newValue;
					break;
				case nameof(Specular):
					_specular = (double)newValue;
					break;
				case nameof(Intensity):
					_intensity = (double)newValue;
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
