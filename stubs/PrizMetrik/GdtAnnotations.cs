// Stand-in for PrizMetrik.GdtAnalysis annotations (the PrizMetrik GD&T engine, not served) and
// PrizMetrik.GdtAnalysisSupport.GdtPart. Evaluation done here, simplified: the datum reference frame is set by the
// primary datum (origin and Z) and the secondary datum's direction (X); actual points are carried into the nominal
// frame by it; zones are not widened by material-condition bonus; per-unit-length straightness is not split.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrizMetrik.Geometry;

namespace PrizMetrik.GdtAnalysis
{
	public abstract class GdtAnnotation
	{
		public enum GdtStandard { NONE, DIRECT_METRIC, LSQ_METRIC, MINZONE_METRIC, GOODBAD_METRIC, ISO_METRIC_1_SPECIFIED_POST_2016 }
		public enum GdtEvaluationStatus { NOT_EVALUATED, COMPLIES, DOES_NOT_COMPLY, INVALID }

		public string Name { get; set; }
		public GdtFeature Feature { get; set; }
		public double Tolerance { get; set; }
		public double CrossSectionCriteria { get; set; }
		public GdtEvaluationStatus Status { get; protected set; } = GdtEvaluationStatus.NOT_EVALUATED;
		public double MeasuredDeviation { get; protected set; }

		internal GeoTransform NominalDatum = new GeoTransform(), ActualDatum = new GeoTransform();

		public GeoTransform GetNominalDatum() => NominalDatum;
		public GeoTransform GetActualDatum() => ActualDatum;
		/// <summary>No best fit after the datum alignment: identity.</summary>
		public GeoTransform GetFitFromActualDatum() => new GeoTransform();

		/// <summary>Checks that the annotation can be evaluated: a feature of a supported type and the datums it needs.</summary>
		public bool CheckPerStandardWithMsgs(GdtStandard standard, bool semantic, CommandErrorMessageCollection msgs)
		{
			if (Feature == null) { msgs.Add(3, ErrorMessage.Severity.SEVERE, Name); return false; }
			if (!Supports(Feature)) { msgs.Add(4, ErrorMessage.Severity.SEVERE, Name, Feature.GetType().Name); return false; }
			if (NeedsDatum && !((this as GdtWithDatums)?.Primary.Count > 0)) { msgs.Add(5, ErrorMessage.Severity.WARNING, Name); return false; }
			return true;
		}

		public bool EvaluatePerStandardWithMsgs(GdtStandard standard, CommandErrorMessageCollection msgs)
		{
			Status = GdtEvaluationStatus.NOT_EVALUATED;
			MeasuredDeviation = 0;
			if (Feature == null || !Supports(Feature))
			{
				if (Feature == null) msgs.Add(3, ErrorMessage.Severity.SEVERE, Name);
				else msgs.Add(4, ErrorMessage.Severity.SEVERE, Name, Feature.GetType().Name);
				Status = GdtEvaluationStatus.INVALID;
				return false;
			}
			if (!Feature.EvaluateWithMsgs(msgs)) return false;
			var drf = (this as GdtWithDatums)?.Frame(msgs) ?? Drf.Identity;
			if (drf == null) return false;
			NominalDatum = drf.Nom; ActualDatum = drf.Act;
			if (!Evaluate(drf, standard == GdtStandard.MINZONE_METRIC || standard == GdtStandard.DIRECT_METRIC || standard == GdtStandard.GOODBAD_METRIC, msgs)) return false;
			Status = Complies() ? GdtEvaluationStatus.COMPLIES : GdtEvaluationStatus.DOES_NOT_COMPLY;
			return true;
		}

		internal virtual bool NeedsDatum => false;
		internal abstract bool Supports(GdtFeature f);
		internal abstract bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs);
		internal virtual bool Complies() => MeasuredDeviation <= Tolerance + 1e-12;

		/// <summary>Splits points into cross sections along an axis: heights closer than the criteria (or 1% of the span) share one.</summary>
		internal List<List<V3>> Sections(List<V3> pts, V3 o, V3 axis)
		{
			var h = pts.Select(p => new { p, h = (p - o).Dot(axis) }).OrderBy(x => x.h).ToList();
			double gap = CrossSectionCriteria > 0 ? CrossSectionCriteria : Math.Max(1e-6, 0.01 * (h.Last().h - h.First().h));
			var res = new List<List<V3>>();
			double last = double.NegativeInfinity;
			foreach (var x in h)
			{
				if (x.h - last > gap) res.Add(new List<V3>());
				res.Last().Add(x.p);
				last = x.h;
			}
			return res;
		}

		internal static double Spread(IEnumerable<double> d) { var l = d.ToList(); return l.Count == 0 ? 0 : l.Max() - l.Min(); }
	}

	/// <summary>Datum reference frame: nominal and actual frames, and the map of actual points into the nominal frame.</summary>
	internal class Drf
	{
		public GeoTransform Nom = new GeoTransform(), Act = new GeoTransform();
		V3 _no, _nx, _ny, _nz, _ao, _ax, _ay, _az;
		public static Drf Identity => Make(new V3(), new V3(1, 0, 0), new V3(0, 0, 1), new V3(), new V3(1, 0, 0), new V3(0, 0, 1));

		public static Drf Make(V3 no, V3 nx, V3 nz, V3 ao, V3 ax, V3 az)
		{
			var d = new Drf { _no = no, _ao = ao, _nz = nz.Unit(), _az = az.Unit() };
			d._nx = (nx - d._nz * nx.Dot(d._nz)).Unit(); if (d._nx.Len < 0.5) d._nx = d._nz.AnyPerp();
			d._ax = (ax - d._az * ax.Dot(d._az)).Unit(); if (d._ax.Len < 0.5) d._ax = d._az.AnyPerp();
			d._ny = d._nz.Cross(d._nx); d._ay = d._az.Cross(d._ax);
			d.Nom = T(d._no, d._nx, d._ny, d._nz); d.Act = T(d._ao, d._ax, d._ay, d._az);
			return d;
		}

		static GeoTransform T(V3 o, V3 x, V3 y, V3 z) => new GeoTransform
		{
			R1C1 = x.X, R1C2 = y.X, R1C3 = z.X, R2C1 = x.Y, R2C2 = y.Y, R2C3 = z.Y, R3C1 = x.Z, R3C2 = y.Z, R3C3 = z.Z, X = o.X, Y = o.Y, Z = o.Z,
		};

		public V3 Dir(V3 v) => _nx * v.Dot(_ax) + _ny * v.Dot(_ay) + _nz * v.Dot(_az);
		public V3 Point(V3 p) => _no + Dir(p - _ao);
	}

	public abstract class GdtWithDatums : GdtAnnotation
	{
		internal GdtAppliedDatumCollection Primary = new GdtAppliedDatumCollection(), Secondary = new GdtAppliedDatumCollection(), Tertiary = new GdtAppliedDatumCollection();
		public void SetPrimaryDatums(GdtAppliedDatumCollection d) { Primary = d ?? new GdtAppliedDatumCollection(); }
		public void SetSecondaryDatums(GdtAppliedDatumCollection d) { Secondary = d ?? new GdtAppliedDatumCollection(); }
		public void SetTertiaryDatums(GdtAppliedDatumCollection d) { Tertiary = d ?? new GdtAppliedDatumCollection(); }

		/// <summary>The frame from the datum features, null when a datum cannot be evaluated.</summary>
		internal Drf Frame(CommandErrorMessageCollection msgs)
		{
			var p = Primary.FirstOrDefault()?.Datum;
			if (p?.Feature == null) return Drf.Identity;
			if (!p.Feature.EvaluateWithMsgs(msgs) || !(p.Feature.NomDir ?? p.Feature.ActDir).HasValue) { msgs.Add(6, ErrorMessage.Severity.SEVERE, p.Name); return null; }
			var f = p.Feature;
			V3 nz = f.NomDir ?? f.ActDir.Value, az = f.ActDir ?? nz;
			if (az.Dot(nz) < 0) az = -az;
			V3 no = f.NomCenter ?? f.ActCenter ?? new V3(), ao = f.ActCenter ?? no;
			// a plane holds its origin where the nominal origin meets it; an axis where the nominal origin is nearest
			ao = f.IsAxis || f is GdtCircle ? ao + az * (no - ao).Dot(az) : no - az * (no - ao).Dot(az);
			V3 nx = nz.AnyPerp(), ax = nx;
			var s = Secondary.FirstOrDefault()?.Datum?.Feature;
			if (s != null && s.EvaluateWithMsgs(msgs) && s.ActDir.HasValue && (s.NomDir ?? s.ActDir).HasValue)
			{
				nx = (s.NomDir ?? s.ActDir).Value; ax = s.ActDir.Value;
				if (ax.Dot(nx) < 0) ax = -ax;
			}
			else ax = nx;
			return Drf.Make(no, nx, nz, ao, ax, az);
		}
	}

	#region results

	public class GdtToleranceResult
	{
		public double TolZoneSize { get; internal set; }
		public double Deviation { get; internal set; }
	}

	public class GdtStraightnessResultCollection : Collection<GdtToleranceResult> { }
	public class GdtOrientationResultCollection : Collection<GdtToleranceResult> { }
	public class GdtPositionResultCollection : Collection<GdtToleranceResult> { }
	public class GdtConcentricityResultCollection : Collection<GdtToleranceResult> { }

	public class GdtDimensionResult
	{
		public double ActualSize { get; internal set; }
		public double DistanceOutOfTol { get; internal set; }
	}

	public class GdtDiameterResultCollection : Collection<GdtDimensionResult> { }
	public class GdtRadiusResultCollection : Collection<GdtDimensionResult> { }
	public class GdtWidthResultCollection : Collection<GdtDimensionResult> { }

	#endregion

	#region form

	public class GdtFlatness : GdtAnnotation
	{
		public enum GdtPerUnitAreaType { pAREA_DIMENSIONAL, pAREA_DIAMETER }
		public bool PerUnitArea { get; set; }
		public GdtPerUnitAreaType PerUnitAreaType { get; set; }
		public double PerUnitAreaLength { get; set; }
		public double PerUnitAreaWidth { get; set; }
		public double PerUnitAreaDiameter { get; set; }
		public double PerUnitAreaLengthStepOverPercent { get; set; } = 50;
		public double PerUnitAreaWidthStepOverPercent { get; set; } = 50;
		V3 _lengthDir;
		public void SetPerUnitAreaLengthDirection(GeoUnitVector v) { _lengthDir = v.V; }

		internal override bool Supports(GdtFeature f) => f is GdtPlane;
		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var pl = (GdtPlane)Feature;
			var pts = pl.Points;
			if (!PerUnitArea) { MeasuredDeviation = pl.FormZone(pts, minZone); return true; }
			// the worst flatness over the unit areas stepped across the plane
			var n = pl.ActDir.Value;
			var ex = (_lengthDir - n * _lengthDir.Dot(n)).Len > 0.5 ? (_lengthDir - n * _lengthDir.Dot(n)).Unit() : n.AnyPerp();
			var ey = n.Cross(ex);
			bool round = PerUnitAreaType == GdtPerUnitAreaType.pAREA_DIAMETER;
			double L = round ? PerUnitAreaDiameter : PerUnitAreaLength, W = round ? PerUnitAreaDiameter : PerUnitAreaWidth;
			double sx = Math.Max(L * PerUnitAreaLengthStepOverPercent / 100, L / 100), sy = Math.Max(W * PerUnitAreaWidthStepOverPercent / 100, W / 100);
			var uv = pts.Select(p => new { p, u = p.Dot(ex), v = p.Dot(ey) }).ToList();
			double worst = 0;
			for (double u0 = uv.Min(q => q.u); u0 <= uv.Max(q => q.u); u0 += sx)
				for (double v0 = uv.Min(q => q.v); v0 <= uv.Max(q => q.v); v0 += sy)
				{
					var win = uv.Where(q => round ? Math.Pow(q.u - u0 - L / 2, 2) + Math.Pow(q.v - v0 - W / 2, 2) <= L * L / 4
					                               : q.u >= u0 && q.u <= u0 + L && q.v >= v0 && q.v <= v0 + W).Select(q => q.p).ToList();
					if (win.Count >= 3 && Fits.Plane(win, out V3 o, out V3 wn))
						worst = Math.Max(worst, Spread(win.Select(p => (p - o).Dot(wn))));
				}
			MeasuredDeviation = worst;
			return true;
		}
	}

	public class GdtCircularity : GdtAnnotation
	{
		internal override bool Supports(GdtFeature f) => f is GdtCircle || f is GdtCylinder || f is GdtCone || f is GdtSphere;
		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var f = (GdtMeasuredFeature)Feature;
			if (f is GdtCircle) { MeasuredDeviation = f.FormZone(f.Points, minZone); return true; }
			// each cross section taken as a circle
			double worst = 0;
			var sections = f is GdtSphere ? new List<List<V3>> { f.Points } : Sections(f.Points, f.ActCenter.Value, f.ActDir.Value);
			foreach (var sec in sections.Where(s => s.Count >= 3))
			{
				var c = new GdtCircle { Name = f.Name };
				if (c.Fit(sec, FitKind.LeastSquares)) worst = Math.Max(worst, c.FormZone(sec, minZone));
			}
			MeasuredDeviation = worst;
			return true;
		}
	}

	public class GdtCylindricity : GdtAnnotation
	{
		internal override bool Supports(GdtFeature f) => f is GdtCylinder;
		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var f = (GdtMeasuredFeature)Feature;
			MeasuredDeviation = f.FormZone(f.Points, minZone);
			return true;
		}
	}

	public class GdtStraightness : GdtAnnotation
	{
		public enum GdtStraightnessZoneType { pLANAR_STR, CYLINDRICAL_STR }
		public GdtStraightnessZoneType ZoneType { get; set; } = GdtStraightnessZoneType.CYLINDRICAL_STR;
		public GdtMCM Modifier { get; set; } = GdtMCM.at_RFS;
		public bool PerUnitLength { get; set; }
		public double PerUnitLengthDistance { get; set; }
		public double PerUnitLengthStepOverPercent { get; set; } = 50;
		V3 _zone;
		public void SetPlanarZoneVector(GeoUnitVector v) { _zone = v.V; }
		readonly GdtStraightnessResultCollection _res = new GdtStraightnessResultCollection();
		public GdtStraightnessResultCollection GetResults() => _res;

		internal override bool Supports(GdtFeature f) => f is GdtAxis || f is GdtCylinder || f is GdtPlane;
		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var f = Feature;
			var pts = f.Points;
			V3 o = f.ActCenter.Value, d = f.ActDir.Value;
			if (f is GdtPlane)
			{
				// line elements of the plane along the zone vector: spread of heights over the plane, per section
				MeasuredDeviation = Sections(pts, o, _zone.Len > 0.5 ? _zone.Unit() : d.AnyPerp())
					.Where(s => s.Count >= 2).Select(s => Fits.Line(s, out V3 lo, out V3 ld) ? Spread(s.Select(p => (p - lo).Dot((d - ld * d.Dot(ld)).Unit()))) : 0).DefaultIfEmpty(0).Max();
			}
			else
			{
				// the derived axis: section centres for a cylinder, the points for a line
				var axisPts = f is GdtCylinder
					? Sections(pts, o, d).Where(s => s.Count >= 3).Select(s => Fits.Circle(s, FitKind.LeastSquares, out V3 c, out V3 n, out double r) ? c : Pca.Centroid(s)).ToList()
					: pts;
				if (axisPts.Count < 2 || !Fits.Line(axisPts, out V3 lo, out V3 ld)) return false;
				if (ZoneType == GdtStraightnessZoneType.CYLINDRICAL_STR || _zone.Len < 0.5)
					MeasuredDeviation = 2 * axisPts.Max(p => { var w = p - lo; return (w - ld * w.Dot(ld)).Len; });
				else
				{
					var z = (_zone - ld * _zone.Dot(ld)).Unit();
					MeasuredDeviation = Spread(axisPts.Select(p => (p - lo).Dot(z)));
				}
			}
			_res.Clear(); _res.Add(new GdtToleranceResult { TolZoneSize = Tolerance, Deviation = MeasuredDeviation });
			return true;
		}
	}

	#endregion

	#region orientation

	public abstract class GdtOrientation : GdtWithDatums
	{
		public enum GdtOrientationZoneType { oTOLERANCE_ZONE_IND_OF_DATUM_FEATURE, oTOLERANCE_ZONE_IND_OF_DATUM_SYS }
		public GdtOrientationZoneType ZoneType { get; set; }
		public GdtMCM Modifier { get; set; } = GdtMCM.at_RFS;
		V3 _zone;
		public void SetPlanarZoneVector(GeoVector v) { _zone = v?.V ?? new V3(); }
		readonly GdtOrientationResultCollection _res = new GdtOrientationResultCollection();
		public GdtOrientationResultCollection GetResults() => _res;

		internal override bool NeedsDatum => true;
		internal override bool Supports(GdtFeature f) => f is GdtPlane || f is GdtCylinder || f is GdtAxis || f is GdtCone || f is GdtCircle;

		/// <summary>Surfaces: spread of the points along the nominal normal. Axes: the axis span times the sine of its tilt from the nominal direction.</summary>
		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var f = Feature;
			if (!f.NomDir.HasValue || !f.ActDir.HasValue) return false;
			var nd = f.NomDir.Value.Unit();
			var pts = f.Points.Select(drf.Point).ToList();
			if (!f.IsAxis && !(f is GdtCircle))
				MeasuredDeviation = Spread(pts.Select(p => p.Dot(nd)));
			else
			{
				var ad = drf.Dir(f.ActDir.Value);
				double span = Spread(pts.Select(p => p.Dot(ad)));
				if (f is GdtCircle) span = f.ActSize ?? 0;
				double sin = ad.Cross(nd).Len;
				if (_zone.Len > 0.5 && f.IsAxis)
				{
					// a planar zone: only the tilt across the zone vector counts
					var z = (_zone - nd * _zone.Dot(nd)).Unit();
					sin = Math.Abs(ad.Dot(z));
				}
				MeasuredDeviation = span * sin;
			}
			_res.Clear(); _res.Add(new GdtToleranceResult { TolZoneSize = Tolerance, Deviation = MeasuredDeviation });
			return true;
		}
	}

	public class GdtPerpendicularity : GdtOrientation { }
	public class GdtParallelism : GdtOrientation { }
	public class GdtAngularity : GdtOrientation { }

	#endregion

	#region location

	public class GdtPosition : GdtWithDatums
	{
		public enum GdtPositionZoneType { cYLINDRICAL_POS, sPAN_POS, sPHERICAL_POS }
		public GdtPositionZoneType ZoneType { get; set; } = GdtPositionZoneType.cYLINDRICAL_POS;
		public GdtMCM Modifier { get; set; } = GdtMCM.at_RFS;
		public bool ProjectedZoneEnabled { get; set; }
		public double ProjectedZoneValue { get; set; }
		readonly GdtPositionResultCollection _res = new GdtPositionResultCollection();
		public GdtPositionResultCollection GetResults() => _res;

		internal override bool Supports(GdtFeature f) => f is GdtPattern ? ((GdtPattern)f).Subs.All(Supports) : f.ActCenter.HasValue || f is GdtMeasuredFeature;

		/// <summary>Position deviation of one feature: twice its centre's offset from nominal (across the axis unless spherical).</summary>
		internal double Deviation(GdtFeature f, Drf drf, out V3 offset)
		{
			offset = new V3();
			if (!f.ActCenter.HasValue || !f.NomCenter.HasValue) return 0;
			var nd = f.NomDir;
			if (f is GdtPlane && nd.HasValue) return 2 * f.Points.Select(drf.Point).Max(p => Math.Abs((p - f.NomCenter.Value).Dot(nd.Value)));
			var ac = drf.Point(f.ActCenter.Value);
			if (f.IsAxis && nd.HasValue && f.ActDir.HasValue)
			{
				// the axis point at the nominal origin's height, and at the projected zone's end when set
				var ad = drf.Dir(f.ActDir.Value);
				ac = ac + ad * (f.NomCenter.Value - ac).Dot(ad);
				if (ProjectedZoneEnabled) ac = ac + ad * ProjectedZoneValue;
			}
			offset = ac - f.NomCenter.Value - (ProjectedZoneEnabled && nd.HasValue ? nd.Value * ProjectedZoneValue : new V3());
			if (ZoneType != GdtPositionZoneType.sPHERICAL_POS && nd.HasValue) offset = offset - nd.Value * offset.Dot(nd.Value);
			return 2 * offset.Len;
		}

		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var subs = Feature is GdtPattern pat ? pat.Subs : new List<GdtFeature> { Feature };
			MeasuredDeviation = subs.Max(f => Deviation(f, drf, out _));
			_res.Clear(); _res.Add(new GdtToleranceResult { TolZoneSize = Tolerance, Deviation = MeasuredDeviation });
			return true;
		}
	}

	/// <summary>Upper tier as a position; lower tier: the pattern's feature-to-feature offsets after removing their mean shift.</summary>
	public class GdtCompositePosition : GdtPosition
	{
		public double ToleranceLowerTier { get; set; }
		public GdtMCM ModifierLowerTier { get; set; } = GdtMCM.at_RFS;
		public bool PrimaryInLowerTier { get; set; }
		public bool SecondaryInLowerTier { get; set; }
		public bool TertiaryInLowerTier { get; set; }
		public bool ProjectedZoneEnabledLowerTier { get; set; }
		internal double LowerTierDeviation;

		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			if (!base.Evaluate(drf, minZone, msgs)) return false;
			var subs = Feature is GdtPattern pat ? pat.Subs : new List<GdtFeature> { Feature };
			var offs = subs.Select(f => { Deviation(f, drf, out V3 o); return o; }).ToList();
			var mean = new V3(offs.Average(o => o.X), offs.Average(o => o.Y), offs.Average(o => o.Z));
			LowerTierDeviation = offs.Max(o => 2 * (o - mean).Len);
			return true;
		}

		internal override bool Complies() => base.Complies() && LowerTierDeviation <= ToleranceLowerTier + 1e-12;
	}

	public class GdtConcentricity : GdtWithDatums
	{
		public GdtMCM Modifier { get; set; } = GdtMCM.at_RFS;
		readonly GdtConcentricityResultCollection _res = new GdtConcentricityResultCollection();
		public GdtConcentricityResultCollection GetResults() => _res;

		internal override bool NeedsDatum => true;
		internal override bool Supports(GdtFeature f) => f is GdtCircle || f is GdtCylinder || f is GdtSphere || f is GdtCone;

		/// <summary>Twice the largest distance of the feature's section centres from the nominal (datum) axis.</summary>
		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var f = Feature;
			V3 no = f.NomCenter.Value, nd = (f.NomDir ?? new V3(0, 0, 1)).Unit();
			var pts = f.Points.Select(drf.Point).ToList();
			var centres = f is GdtCylinder || f is GdtCone
				? Sections(pts, no, nd).Where(s => s.Count >= 3).Select(s => Fits.Circle(s, FitKind.LeastSquares, out V3 c, out _, out _) ? c : Pca.Centroid(s)).ToList()
				: new List<V3> { drf.Point(f.ActCenter.Value) };
			MeasuredDeviation = 2 * centres.Max(c => { var w = c - no; return (w - nd * w.Dot(nd)).Len; });
			_res.Clear(); _res.Add(new GdtToleranceResult { TolZoneSize = Tolerance, Deviation = MeasuredDeviation });
			return true;
		}
	}

	/// <summary>Runout about the nominal (datum) axis: radial spread for round features, axial spread for faces.</summary>
	public abstract class GdtRunout : GdtWithDatums
	{
		internal override bool NeedsDatum => true;
		internal override bool Supports(GdtFeature f) => f is GdtCylinder || f is GdtCircle || f is GdtCone || f is GdtPlane || f is GdtSphere;
		internal abstract bool Total { get; }

		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var f = Feature;
			V3 no = f.NomCenter.Value, nd = (f.NomDir ?? new V3(0, 0, 1)).Unit();
			var pts = f.Points.Select(drf.Point).ToList();
			Func<V3, double> reading = f is GdtPlane ? (p => (p - no).Dot(nd)) : p => { var w = p - no; return (w - nd * w.Dot(nd)).Len; };
			MeasuredDeviation = Total || f is GdtPlane ? Spread(pts.Select(reading)) : Sections(pts, no, nd).Max(s => Spread(s.Select(reading)));
			return true;
		}
	}

	public class GdtCircularRunout : GdtRunout { internal override bool Total => false; }
	public class GdtTotalRunout : GdtRunout { internal override bool Total => true; }

	#endregion

	#region profile

	/// <summary>Profile of a line or surface: point deviations from the nominal (probe nominal points and normals, else the
	/// nominal shape) must lie in [OuterToleranceValue - Tolerance, OuterToleranceValue]; the deviation reported is twice the largest.</summary>
	public abstract class GdtProfile : GdtWithDatums
	{
		public double OuterToleranceValue { get; set; }
		internal double[] Dev = new double[0];

		internal override bool Supports(GdtFeature f) => f is GdtMeasuredFeature || f is GdtPattern;

		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var comp = Feature.Comp;
			Dev = comp.Select(c =>
			{
				var p = drf.Point(c.GetActPoint().V);
				var nn = c.GetNomNormal().V;
				if (nn.Len > 0.5) return (p - c.GetNomPoint().V).Dot(nn.Unit());
				var f = Feature;
				if (f is GdtPlane && f.NomDir.HasValue) return (p - f.NomCenter.Value).Dot(f.NomDir.Value);
				if (f.NomSize.HasValue && f.NomCenter.HasValue)
				{
					var w = p - f.NomCenter.Value;
					if (f.NomDir.HasValue && !(f is GdtSphere)) w = w - f.NomDir.Value * w.Dot(f.NomDir.Value);
					return w.Len - f.NomSize.Value / 2;
				}
				return 0.0;
			}).ToArray();
			MeasuredDeviation = Dev.Length == 0 ? 0 : 2 * Dev.Max(Math.Abs);
			return Dev.Length > 0;
		}

		internal override bool Complies() => Dev.All(d => d <= OuterToleranceValue + 1e-12 && d >= OuterToleranceValue - Tolerance - 1e-12);
	}

	public class GdtSurfaceProfile : GdtProfile { }

	/// <summary>The zone vector is kept; each point's deviation is taken as for a surface profile.</summary>
	public class GdtLineProfile : GdtProfile
	{
		V3 _zone;
		public void SetPlanarZoneVector(GeoUnitVector v) { _zone = v.V; }
	}

	/// <summary>Lower tier: the deviations' spread about their mean (form and orientation refined) against ToleranceLowerTier.</summary>
	public class GdtCompositeSurfaceProfile : GdtSurfaceProfile
	{
		public double ToleranceLowerTier { get; set; }
		public double OuterToleranceValueLowerTier { get; set; }
		public bool PrimaryInLowerTier { get; set; }
		public bool SecondaryInLowerTier { get; set; }
		public bool TertiaryInLowerTier { get; set; }
		internal override bool Complies() => base.Complies() && CompositeLowerTier.Complies(Dev, ToleranceLowerTier, OuterToleranceValueLowerTier);
	}

	public class GdtCompositeLineProfile : GdtLineProfile
	{
		public double ToleranceLowerTier { get; set; }
		public double OuterToleranceValueLowerTier { get; set; }
		public bool PrimaryInLowerTier { get; set; }
		public bool SecondaryInLowerTier { get; set; }
		public bool TertiaryInLowerTier { get; set; }
		internal override bool Complies() => base.Complies() && CompositeLowerTier.Complies(Dev, ToleranceLowerTier, OuterToleranceValueLowerTier);
	}

	internal static class CompositeLowerTier
	{
		public static bool Complies(double[] dev, double tol, double outer)
		{
			if (dev.Length == 0) return true;
			double shift = (dev.Max() + dev.Min()) / 2 - (outer - tol / 2);
			return dev.All(d => d - shift <= outer + 1e-12 && d - shift >= outer - tol - 1e-12);
		}
	}

	#endregion

	#region size

	public abstract class GdtDimensionTolerance : GdtAnnotation
	{
		public enum GdtDimensionType { rANGE, eXTERNAL_SIZE, rADIUS }
		public GdtDimensionType Type { get; set; }
		public double LowerLimit { get; set; }
		public double UpperLimit { get; set; }
		public double Nominal { get; set; }
		public double PlusTolerance { get; set; }
		public double MinusTolerance { get; set; }
		internal double OutOfTol;

		/// <summary>The feature's actual size for this dimension and its nominal size.</summary>
		internal abstract double? Size(GdtFeature f, bool nominal);

		internal override bool Supports(GdtFeature f) => Size(f, false).HasValue || f is GdtMeasuredFeature;

		internal override bool Evaluate(Drf drf, bool minZone, CommandErrorMessageCollection msgs)
		{
			var size = Size(Feature, false);
			if (!size.HasValue) { msgs.Add(4, ErrorMessage.Severity.SEVERE, Name, Feature.GetType().Name); return false; }
			double lo, hi;
			if (Type == GdtDimensionType.rANGE) { lo = LowerLimit; hi = UpperLimit; }
			else
			{
				double nom = Type == GdtDimensionType.rADIUS ? Size(Feature, true) ?? 0 : Nominal;
				lo = nom - Math.Abs(MinusTolerance); hi = nom + Math.Abs(PlusTolerance);
			}
			MeasuredDeviation = size.Value;
			OutOfTol = size.Value > hi ? size.Value - hi : size.Value < lo ? size.Value - lo : 0;
			return true;
		}

		internal override bool Complies() => Math.Abs(OutOfTol) < 1e-12;
	}

	public class GdtDiameter : GdtDimensionTolerance
	{
		public GdtDiameterResultCollection GetResults() => new GdtDiameterResultCollection { new GdtDimensionResult { ActualSize = MeasuredDeviation, DistanceOutOfTol = OutOfTol } };
		internal override double? Size(GdtFeature f, bool nominal) => nominal ? f.NomSize : f.ActSize;
	}

	public class GdtRadius : GdtDimensionTolerance
	{
		public GdtRadiusResultCollection GetResults() => new GdtRadiusResultCollection { new GdtDimensionResult { ActualSize = MeasuredDeviation, DistanceOutOfTol = OutOfTol } };
		internal override double? Size(GdtFeature f, bool nominal) => (nominal ? f.NomSize : f.ActSize) / 2;
	}

	/// <summary>Width of a slot, or the distance between the two planes of a two-plane pattern.</summary>
	public class GdtWidth : GdtDimensionTolerance
	{
		public GdtWidthResultCollection GetResults() => new GdtWidthResultCollection { new GdtDimensionResult { ActualSize = MeasuredDeviation, DistanceOutOfTol = OutOfTol } };
		internal override double? Size(GdtFeature f, bool nominal)
		{
			if (f is GdtPattern p && p.Subs.Count == 2 && p.Subs.All(s => s is GdtPlane))
			{
				var a = p.Subs[0]; var b = p.Subs[1];
				var c = nominal ? a.NomCenter : a.ActCenter; var d = nominal ? a.NomDir : a.ActDir; var c2 = nominal ? b.NomCenter : b.ActCenter;
				return c.HasValue && d.HasValue && c2.HasValue ? Math.Abs((c2.Value - c.Value).Dot(d.Value)) : null;
			}
			return nominal ? null : f.ActSize;
		}
	}

	#endregion
}

namespace PrizMetrik.GdtAnalysisSupport
{
	using PrizMetrik.GdtAnalysis;

	public class GdtFeatureCollection : Collection<GdtFeature> { }

	public class GdtAnnotationCollection : Collection<GdtAnnotation>
	{
		/// <summary>The annotation of that name, null when there is none.</summary>
		public GdtAnnotation this[string name] => this.FirstOrDefault(a => a.Name == name);
	}

	/// <summary>A part: the features and annotations of one evaluation.</summary>
	public class GdtPart
	{
		public GdtFeatureCollection Features { get; } = new GdtFeatureCollection();
		public GdtAnnotationCollection Annotations { get; } = new GdtAnnotationCollection();
		public bool IsClosed { get; private set; }

		public void Close() { IsClosed = true; }

		public void WriteXml(string path)
		{
			var doc = new System.Xml.Linq.XElement("GdtPart",
				Features.Select(f => new System.Xml.Linq.XElement("Feature", new System.Xml.Linq.XAttribute("Name", f.Name ?? ""), new System.Xml.Linq.XAttribute("Type", f.GetType().Name))),
				Annotations.Select(a => new System.Xml.Linq.XElement("Annotation", new System.Xml.Linq.XAttribute("Name", a.Name ?? ""), new System.Xml.Linq.XAttribute("Type", a.GetType().Name),
					new System.Xml.Linq.XAttribute("Tolerance", a.Tolerance), new System.Xml.Linq.XAttribute("Feature", a.Feature?.Name ?? ""))));
			doc.Save(path);
		}
	}
}
