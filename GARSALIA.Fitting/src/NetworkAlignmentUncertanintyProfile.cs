/*
 * Uncertainty profiles give the uncertainty on each axis of the measurement frame for a point
 * given in an instrument's frame, and can be rebuilt from comma-separated text. The base parser
 * hands the string to each concrete parser in turn, and each one checks its own leading tag, so at
 * most one of them can accept a given string. The volumetric profile returns one fixed value for
 * every axis, while the spherical profile adds terms that grow with the point's distance from the
 * instrument. Static lengths are stored in metres after conversion from microns.
 */
using System;
using System.Text;
using GARSALIA.Core;

namespace GARSALIA.Fitting
{
	[Serializable]
	public  abstract class NetworkAlignmentUncertaintyProfile
	{
		/// <summary>
		/// Implementations return x, y and z uncertainties as lengths; the point is input only and
		/// may be ignored.
		/// </summary>
		public  abstract NFreeVector GetUncertaintyComponentsInMeasurementFrame(NVector measuredPtInInstrument);

		/// <summary>
		/// Volumetric is tried first, then Spherical; an unrecognised string yields null.
		/// </summary>
		public  static NetworkAlignmentUncertaintyProfile? ParseFromString(string? profileString)
		{
			if (profileString is null)
				return null;
			// The order of tries does not change the result, because the two tags differ and each
			// parser rejects the other's tag.
			var volumetric = NetworkAlignmentUncertaintyProfileVolumetric.ParseFromString(profileString);
			if (volumetric is not null)
				return volumetric;
			var spheric = NetworkAlignmentUncertaintyProfileSpherical.ParseFromString(profileString);
			if (spheric is not null)
				return spheric;
			return null;
		}
	}

	[Serializable]
	public  class NetworkAlignmentUncertaintyProfileVolumetric : NetworkAlignmentUncertaintyProfile
	{
		/// <summary>
		/// The default is given in mils; parsed values are in microns.
		/// </summary>
		public double VolumetricUncertainty = 0.038.Convert(UnitOfLength.UnitType.MilliInch, UnitOfLength.UnitType.Meter);

		public  override NFreeVector GetUncertaintyComponentsInMeasurementFrame(NVector measuredPtInInstrument)
		{
			// The point is not used, so every measurement gets the same uncertainty on all three
			// axes wherever it lies.
			return new NFreeVector(VolumetricUncertainty, VolumetricUncertainty, VolumetricUncertainty);
		}

		public override string ToString()
		{
			return $"Volumetric Uncertainty: {VolumetricUncertainty}";
		}
		public static new NetworkAlignmentUncertaintyProfileVolumetric? ParseFromString(string? profileString)
		{
			if (profileString is null)
				return null;
			// Format: "Volumetric,0,<microns>". The tag is case-sensitive and only type 0 is
			// accepted.
			var components = profileString.Split(',');
			// Only the first three fields are read, so any extra fields are ignored.
			if (components.Length < 3)
				return null;
			var componentIndex = 0;

			if (components[componentIndex++] != "Volumetric")
				return null;

			var measType = components[componentIndex++].ParseInt();
			if (!measType.HasValue)
				return null;
			if (measType != 0)
				return null;
			var volUncert = components[componentIndex++].ParseDouble();
			// For example "Volumetric,0,25" gives 25 µm, which is stored as 0.000025 m.
			if (volUncert.HasValue)
				return new NetworkAlignmentUncertaintyProfileVolumetric()
				{VolumetricUncertainty = volUncert.Value.Convert(UnitOfLength.UnitType.Micron, UnitOfLength.UnitType.Meter)};
			return null;
		}
	}

	[Serializable]
	public  class NetworkAlignmentUncertaintyProfileSpherical : NetworkAlignmentUncertaintyProfile
	{
		/// <summary>
		/// Static terms are held in metres, while the ppm terms are plain parts per million that
		/// are scaled by distance when used.
		/// </summary>
		public double ZUncertaintyStatic = 10.0.Convert(UnitOfLength.UnitType.Micron, UnitOfLength.UnitType.Meter);
		/// <summary>
		/// With the default of zero, z uncertainty stays at its static 10 µm at any distance.
		/// </summary>
		public double ZUncertaintyPpm = 0.0;
		public double XYUncertaintyStatic = 15.0.Convert(UnitOfLength.UnitType.Micron, UnitOfLength.UnitType.Meter);
		public double XYUncertaintyPpmBasedOnZDist = 6.0;

		/// <summary>
		/// Horizontal uncertainty grows with the point's full distance from the instrument, not
		/// only its z. For example 15 µm + 6 ppm × 10 m = 75 µm.
		/// </summary>
		public  override NFreeVector GetUncertaintyComponentsInMeasurementFrame(NVector measuredPtInInstrument)
		{
			var dist = measuredPtInInstrument.Length();
			var xyUncert = XYUncertaintyStatic + XYUncertaintyPpmBasedOnZDist / 1e6 * dist;
			var zUncert = ZUncertaintyStatic + ZUncertaintyPpm / 1e6 * dist;

			// x and y share the horizontal value, and z is the third component.
			return new NFreeVector(xyUncert, xyUncert, zUncert);
		}
		public override string ToString()
		{
			return $"Spherical Uncertainty: Z Static {ZUncertaintyStatic}, Z ppm {ZUncertaintyPpm}, XY Static {XYUncertaintyStatic}, XY ppm dist {XYUncertaintyPpmBasedOnZDist}";
		}
		public static new NetworkAlignmentUncertaintyProfileSpherical? ParseFromString(string? profileString)
		{
			if (profileString is null)
				return null;
			// Format: "Spherical,0,zStatic,zPpm,xyStatic,xyPpm"; static terms are in microns and
			// ppm terms are stored as given.
			var components = profileString.Split(',');
			// Only the first six fields are read, so any extra fields are ignored.
			if (components.Length < 6)
				return null;
			var componentIndex = 0;

			if (components[componentIndex++] != "Spherical")
				return null;

			// As in the volumetric parser, the second field must parse as the integer 0.
			var measType = components[componentIndex++].ParseInt();
			if (!measType.HasValue)
				return null;
			if (measType != 0)
				return null;
			var zStatic = components[componentIndex++].ParseDouble();
			var zPpm = components[componentIndex++].ParseDouble();
			var xyStatic = components[componentIndex++].ParseDouble();
			var xyPpm = components[componentIndex++].ParseDouble();
			// If any field fails to parse, the whole profile is rejected.
			if (zStatic.HasValue &&  zPpm.HasValue&& xyStatic.HasValue&& xyPpm.HasValue)
				return new NetworkAlignmentUncertaintyProfileSpherical()
				{
					ZUncertaintyStatic = zStatic.Value.Convert(UnitOfLength.UnitType.Micron, UnitOfLength.UnitType.Meter),
					ZUncertaintyPpm = zPpm.Value,
					XYUncertaintyStatic = xyStatic.Value.Convert(UnitOfLength.UnitType.Micron, UnitOfLength.UnitType.Meter),
					XYUncertaintyPpmBasedOnZDist = xyPpm.Value
				};
			return null;
		}
	}
}
