/*
 * Holds the plane-construction options: offset, bisector side, fit algorithm and planar
 * sub-settings. Defaults come from SetDefaults, and copies come from Set, which copies base fields
 * first.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Fitting.Geometry;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class PlaneBehaviorSettings : GeometryConstructionBehaviorSettings
	{
		public double PlaneOffset;

		public bool OppositeBisectorPlane;

		public PlaneFit.FitType DesiredFitAlgorithm;

		public GeometryPlanarSettings Planar = new GeometryPlanarSettings();
	 
		public PlaneBehaviorSettings()
		{
			SetDefaults();
		}

		/// <summary>
		/// Field values come only from Set, so SetDefaults is not called here.
		/// </summary>
		public PlaneBehaviorSettings(PlaneBehaviorSettings source)
		{
			Set(source);
		}

		public override void Set(ConstructionBehaviorSettings source)
		{
			base.Set(source);
			// When source is another settings type, only the base fields are copied and the plane
			// fields keep their current values.
			if (source is PlaneBehaviorSettings source2)
			{
				Planar.Set(source2.Planar);
				PlaneOffset = source2.PlaneOffset;
				OppositeBisectorPlane = source2.OppositeBisectorPlane;
				DesiredFitAlgorithm = source2.DesiredFitAlgorithm;
			}
		}

		/// <summary>
		/// Runs before deserialized values arrive, so fields missing from the stream keep these
		/// defaults.
		/// </summary>
		[OnDeserializing]
		protected void SetDefaults(StreamingContext c = default(StreamingContext))
		{
			base.SetDefaults(c);
			PlaneOffset = 0.5;
			OppositeBisectorPlane = false;
			DesiredFitAlgorithm = PlaneFit.FitType.LeastSquares;
		}
	}
}
