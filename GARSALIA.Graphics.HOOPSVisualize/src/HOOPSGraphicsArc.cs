/*
 * Draws a circular arc, optionally with an arrowhead at each end, as one polyline in a HOOPS
 * segment. PushToScene first runs IsGeometryValid and, if it fails, logs a warning and calls
 * InnerRemove instead of drawing. Every push removes any existing line key and inserts a new one.
 * Arc points lie in the Frame's local plane at angles in degrees, and GetTangentFrame gives the
 * frame at each end on which the arrowhead points are placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Logging;
using GARSALIA.Geometry;
using GARSALIA.Core;


namespace GARSALIA.Graphics.HOOPSVisualize
{
	/// <summary>
	/// Represents a circular arc in 3D space, optionally with arrows at its ends.
	/// </summary>
	class HOOPSGraphicsArc : HOOPSGraphicsWireGeometry, IGraphicsArc
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsArc");

		/// <summary>
		/// The radius for the arc.
		/// </summary>
		public double Radius { get; set; }

		public double AngleStart { get; set; }
		public double AngleEnd { get; set; }

		public bool DrawArrows { get; set; }
		/// <summary>
		/// Number of straight segments between the two angles. PushToScene emits NumSlices + 1 arc
		/// points, so the default 72 over a 90 degree span gives 1.25 degree steps and 73 points.
		/// </summary>
		public int NumSlices { get; set; }

		public override bool IsGeometryValid(out string msg)
		{
			if (!base.IsGeometryValid(out msg))
			{
				return false;
			}

			if (Radius <= 1e-14)
			{
				msg = string.Format("invalid radius {0}", this.Radius);
				return false;
			}

			// The span is a signed difference, so AngleStart 30 with AngleEnd 10 passes with a
			// span of -20; only a near-zero span is rejected.
			if (Math.Abs(this.AngleEnd - this.AngleStart) <= 1e-14)
			{
				msg = string.Format("invalid angle span from {0} to {1} spanning {2} degs", this.AngleStart, this.AngleEnd, this.AngleEnd - this.AngleStart);
				return false;
			}

			// check geom base object validation
			var refCircle = new Arc();
			refCircle.Frame = new NTransform(this.Frame);
			refCircle.Radius = Radius;
			refCircle.SpanDeg = this.AngleEnd - this.AngleStart;
			if (!refCircle.ValidateGeometry())
			{
				msg = "failed geom base validation";
				return false;
			}

			return true;
		}

		public HOOPSGraphicsArc(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
		{
			NumSlices = 72;
		}

		// one direct creation in a segment. suitable for any number of infinite changes afterwards.
		protected override void PushToScene()
		{
			// validate current HPS handle	
			this.ValidateGeomKey();

			// basic comprehensive validation
			string msg;
			if (!this.IsGeometryValid(out msg))
			{
				logger.Warn("geom validation failed: " + msg);
				this.InnerRemove(true);
				return;
			}

			HPS.LineKey key = this.GeomKey as HPS.LineKey;

			#region create arc points
			// The angles are swapped when needed so stepAngle is never negative; 120 to 30 is
			// drawn as 30 to 120.
			var startAngleSafe = AngleStart;
			var endAngleSafe = AngleEnd;

			// flip
			if (startAngleSafe > this.AngleEnd)
			{
				startAngleSafe = AngleEnd;
				endAngleSafe = AngleStart;
			}
			#endregion

			#region push to HOOPS (regular creation)
			if (key != null)
			{
				InnerRemove(true);
				key = null;
				GeomKey = null;
			}

			HPS.SegmentKey segkey;
			this._graphicsProvider.SegMgr.GetSegment(this, out segkey);
			List<HPS.Point> hpsPoints = new List<HPS.Point>();

			#region arrow point generation
			// all the local vectors derive from the local positions + offsets
			var startTrf = GetTangentFrame(startAngleSafe);
			var endTrf = GetTangentFrame(endAngleSafe);

			// flipping Z makes the arc about going CCW instead of CW (start to end)
			endTrf.FlipZAxisWhilePreservingXAxis();

			// Arrow size follows the chord between the two end points: a chord of 10 puts the
			// wings 0.5 to the side and 1.0 back from the tip. At a full 360 degree span the ends
			// coincide, and the arrows collapse onto the tip.
			var arrangeDist = (endTrf.GetTranslation() - startTrf.GetTranslation()).Length();

			var arrowUpFactor = arrangeDist * 0.05;
			var arrowOffFactor = arrangeDist * 0.1;


			var starrow_1 = startTrf * new NVector(0, -arrowUpFactor, -arrowOffFactor);
			var starrow_2 = startTrf * new NVector(0, 0, 0);
			var starrow_3 = startTrf * new NVector(0, arrowUpFactor, -arrowOffFactor);

			var endarrow_1 = endTrf * new NVector(0, -arrowUpFactor, -arrowOffFactor);
			var endarrow_2 = endTrf * new NVector(0, 0, 0);
			var endarrow_3 = endTrf * new NVector(0, arrowUpFactor, -arrowOffFactor);

			// The tip is the start frame's origin, which is also the first arc point. The order
			// wing, tip, wing, tip therefore leaves the polyline on the tip, from where it runs on
			// into the arc.
			if (this.DrawArrows)
			{
				// add start arrow points
				hpsPoints.Add(starrow_1.GetHPSPoint());
				hpsPoints.Add(starrow_2.GetHPSPoint());
				hpsPoints.Add(starrow_3.GetHPSPoint());
				hpsPoints.Add(starrow_2.GetHPSPoint());
			}
			#endregion


			#region arc points
			double curAngle = startAngleSafe;
			var stepAngle = (endAngleSafe - startAngleSafe) / NumSlices;
			for (int i = 0; i <= NumSlices; i++)
			{
				// The last point is pinned to endAngleSafe so that rounding in the repeated
				// addition cannot leave it short of the end arrow tip.
				if (i == NumSlices)
				{
					curAngle = endAngleSafe;
				}

				var currPos = Frame * new NVectorCylindric(Radius, curAngle, 0).GetCartesian();

				hpsPoints.Add(currPos.GetHPSPoint());
				curAngle = curAngle + stepAngle;
			}
			#endregion

			#region arrow points
			if (this.DrawArrows)
			{
				// add end arrow points
				hpsPoints.Add(endarrow_1.GetHPSPoint());
				hpsPoints.Add(endarrow_2.GetHPSPoint());
				hpsPoints.Add(endarrow_3.GetHPSPoint());
				hpsPoints.Add(endarrow_2.GetHPSPoint());
			}
			#endregion  		
			key = segkey.InsertLine(hpsPoints.ToArray());

			// make the current key live!
			this.GeomKey = key;

			// check if handle exists, add to live keys
			if (this.ValidateGeomKey())
			{
				this.AddLiveKey(key);
			}
			#endregion  		
		}

		/// <summary>
		/// Frame at the arc point for an angle: origin on the circle, axes from the inward
		/// direction to the Frame's origin, the Frame's Z axis and their cross product along the
		/// tangent. Radius is already checked positive, so the inward vector is non-zero.
		/// </summary>
		private NTransform GetTangentFrame(double angle)
		{
			var springCenter = this.Frame.GetTranslation();
			var pInCircle = Frame * new NVectorCylindric(Radius, angle, 0).GetCartesian();

			NUnitVector xAxis = new NUnitVector(springCenter - pInCircle);
			var zAxis = this.Frame.GetZAxis();
			NUnitVector yAxis = new NUnitVector();
			yAxis.Cross(zAxis, xAxis);

			NTransform trf_tangent = new NTransform();
			trf_tangent.SetTranslation(pInCircle);
			trf_tangent.SetAxes(zAxis, xAxis, yAxis);
			return trf_tangent;
		}
	}
}
