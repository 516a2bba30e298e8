/*
 * Models a laser barrier as a security device with a height and length (defaults 1000 and 4000),
 * shown as a transparent red plane primitive named "ActiveSurface". Setters and OnPropertyChanged
 * both rebuild the plane's outline through UpdateActiveSurface, which creates the plane on first
 * use. Convert writes the two sizes to the core data item.
 */
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.SecurityDevices;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.SecurityDevices
{
	[TypeMapping(typeof(FennoVan.Core.Data.SecurityDevices.LaserBarrier))]
	public class LaserBarrier : SecurityDevice
	{
		private double _height = 1000;
		private double _length = 4000;

		internal LaserBarrier(IModelManager modelManager)
			: base(modelManager)
		{
            UpdateActiveSurface();
		}

		internal LaserBarrier(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			var laserBarrier = item as FennoVan.Core.Data.SecurityDevices.LaserBarrier;
			// Non-matching items keep the field initializer defaults.
			if (laserBarrier == null) return;

			_height = laserBarrier.Height;
			_length = laserBarrier.Length;
		}

		public override string DefaultName => "Laser Barrier";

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
				{
					UpdateActiveSurface();
				}
			}
		}

		private void UpdateActiveSurface()
		{
			var activeSurface = Primitives.FirstOrDefault(primitve => primitve.Name == "ActiveSurface") as Plane;
			if (activeSurface == null)
			{
				activeSurface = ModelManager.Create<Plane>();
				activeSurface.IsTransparent = true;
				activeSurface.Color = Color.Red;
				activeSurface.VisibilityStyle = VisibilityStyle.Simple;
				activeSurface.Name = "ActiveSurface";
				// The transform is set only when the plane is created: a quarter turn (π/2) given
				// as the first fixed-XYZ angle, while the outline itself stays in local XY.
				activeSurface.Transform = Transform.CreateFromFixedXyz(System.Math.PI / 2, 0 ,0);
				Primitives.Add(activeSurface);
			}

			// The outline is replaced as a whole on each call, as a closed rectangle whose fifth
			// point repeats the first; with the defaults it runs (0,0), (4000,0), (4000,1000),
			// (0,1000) and back to (0,0), all at z = 0.
			activeSurface.Points = new List<Point>
			{
				new Point(0, 0, 0),
				new Point(Length, 0, 0),
				new Point(Length, Height, 0),
				new Point(0, Height, 0),
				new Point(0, 0, 0)
			};
		}

		internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
		{
			var laserBarrier = item as FennoVan.Core.Data.SecurityDevices.LaserBarrier;
			if (laserBarrier != null)
			{
				laserBarrier.Height = Height;
				laserBarrier.Length = Length;
			}
			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case "Height":
					// Writing the field directly skips Set, but the surface is still rebuilt so
					// the outline matches the new size.
					_height = (double)newValue;
					UpdateActiveSurface();
					break;
				case "Length":
					_length = (double)newValue;
					UpdateActiveSurface();
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
