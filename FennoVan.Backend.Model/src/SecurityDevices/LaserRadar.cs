/*
 * Models a laser radar as a security device with no sizes of its own, shown by two plane
 * primitives: a gray filled "AreaSurface" that collisions ignore and a red outlined
 * "CalibratedAreaSurface". Only the fresh-instance constructor calls UpdateActiveSurface, which
 * adds each plane only when no primitive of that name and type exists yet.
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
	[TypeMapping(typeof(FennoVan.Core.Data.SecurityDevices.LaserRadar))]
	public class LaserRadar : SecurityDevice
	{
		internal LaserRadar(IModelManager modelManager)
			: base(modelManager)
		{
            UpdateActiveSurface();
		}

		internal LaserRadar(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
		}

        public override string DefaultName => "Laser Radar";

		private void UpdateActiveSurface()
		{
			var areaSurface = Primitives.FirstOrDefault(primitve => primitve.Name == "AreaSurface") as Plane;
			if (areaSurface == null)
			{
				areaSurface = ModelManager.Create<Plane>();
				areaSurface.IsTransparent = true;
                areaSurface.IgnoreForCollisions = true;
				areaSurface.Color = Color.Gray;
				areaSurface.VisibilityStyle = VisibilityStyle.TransparentFilled;
				areaSurface.Name = "AreaSurface";
				areaSurface.Points = new List<Point>();
				// Nine points at 45° steps on a circle of radius 500: i = 0 gives (500, 0), i = 2
				// gives about (0, 500), and i = 8 returns to (500, 0), closing the octagon.
				double radius = 500;
				for (var i = 0; i <= 8; i++)
				{
					areaSurface.Points.Add(new Point(BfMath.Cos(i * (System.Math.PI / 4)) * radius, BfMath.Sin(i * (System.Math.PI / 4)) * radius, 0));
				}
				Primitives.Add(areaSurface);
			}

			var activeSurface = Primitives.FirstOrDefault(primitve => primitve.Name == "CalibratedAreaSurface") as Plane;
			if (activeSurface == null)
			{
				activeSurface = ModelManager.Create<Plane>();
				activeSurface.IsTransparent = true;
				activeSurface.Color = Color.Red;
				activeSurface.VisibilityStyle = VisibilityStyle.Simple;
				activeSurface.Name = "CalibratedAreaSurface";
				activeSurface.Points = new List<Point>();
				// Built the same way as the area surface, so both start as identical octagons and
				// differ only in color, style and collision handling.
				double radius = 500;
				for (var i = 0; i <= 8; i++)
				{
					activeSurface.Points.Add(new Point(BfMath.Cos(i * (System.Math.PI / 4)) * radius, BfMath.Sin(i * (System.Math.PI / 4)) * radius, 0));
				}
				Primitives.Add(activeSurface);
			}
		}
    }
}
