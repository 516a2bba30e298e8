/*
 * Models an exclusion zone as a security device with a width, height and length of 500 each by
 * default, drawn as a transparent red box primitive named "ActiveVolume". Every change to a size,
 * whether through a setter or through OnPropertyChanged, resizes that box through
 * UpdateActiveSurface, which creates the box on first use. Convert copies the three sizes to the
 * core data item before calling the base conversion.
 */
using System.Linq;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.SecurityDevices;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.SecurityDevices
{
	[TypeMapping(typeof(FennoVan.Core.Data.SecurityDevices.ExclusionZone))]
	public class ExclusionZone : SecurityDevice
	{
		private double _width = 500;
		private double _height = 500;
		private double _length = 500;

		internal ExclusionZone(IModelManager modelManager)
			: base(modelManager)
		{
            UpdateActiveSurface();
		}

		internal ExclusionZone(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			var exclusionZone = item as FennoVan.Core.Data.SecurityDevices.ExclusionZone;
			// Field initializers run before the base constructor, so an item that is not a core
			// ExclusionZone keeps the 500 defaults.
			if (exclusionZone == null) return;
			_height = exclusionZone.Height;
			_length = exclusionZone.Length;
			_width = exclusionZone.Width;
		}

        public override string DefaultName => "Exclusion Zone";

        public double Width
		{
			get { return _width; }
			set
			{
				// The box is resized only when Set returns true.
				if (Set(ref _width, value))
				{
					UpdateActiveSurface();
				}
			}
		}

		public double Height
		{
			get { return _height; }
			set
			{
				if (Set(ref _height, value))
				{
					UpdateActiveSurface();
				}
			}
		}

		public double Length
		{
			get { return _length; }
			set
			{
				if (Set(ref _length, value))
					UpdateActiveSurface();
			}
		}

		private void UpdateActiveSurface()
		{
			// Looking the box up by name lets repeated calls reuse it instead of adding a new
			// primitive each time; the `as` cast makes a same-named primitive of another type
			// count as missing.
			var activeVolume = Primitives.FirstOrDefault(primitve => primitve.Name == "ActiveVolume") as Box;
			if (activeVolume == null)
			{
				activeVolume = ModelManager.Create<Box>();
				activeVolume.IsTransparent = true;
				activeVolume.Color = Color.Red;
				activeVolume.VisibilityStyle = VisibilityStyle.Simple;
				activeVolume.Name = "ActiveVolume";
				Primitives.Add(activeVolume);
			}

			// The sizes are copied on each call, so afterwards the box matches the current fields.
			activeVolume.Height = Height;
			activeVolume.Length = Length;
			activeVolume.Width = Width;
        }

		internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
		{
			var exclusionZone = item as FennoVan.Core.Data.SecurityDevices.ExclusionZone;
			if (exclusionZone != null)
			{
				exclusionZone.Height = Height;
				exclusionZone.Length = Length;
				exclusionZone.Width = Width;
			}
			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case "Height":
					_height = (double)newValue;
					UpdateActiveSurface();
					break;
				case "Length":
					_length = (double)newValue;
					UpdateActiveSurface();
					break;
				case "Width":
					_width = (double)newValue;
					UpdateActiveSurface();
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
