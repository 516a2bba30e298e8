// Stand-in for PrizMetrik.GdtAnalysis (the PrizMetrik GD&T engine), which is not served: probe points, messages,
// features and their fits. Only the members GARSALIA calls, plus the fit-method/slot/torus members the
// GARSALIA fit provider (GARSALIA.Fitting.Geometry.PrizMetrik) uses. Features fit their compensated points here (lengths in mm, angles in radians).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrizMetrik.Geometry;

namespace PrizMetrik.GdtAnalysis
{
	public class ProbePoint
	{
		readonly GeoPoint _act, _nom;
		readonly GeoVector _actN, _nomN;
		public double ProbeRadius { get; }

		/// <summary>actNormal points from the surface toward the probe centre; the surface point is act - radius * actNormal.</summary>
		public ProbePoint(GeoPoint act, GeoVector actNormal, GeoPoint nom, GeoVector nomNormal, double probeRadius)
		{
			_act = act ?? new GeoPoint(); _actN = actNormal ?? new GeoVector();
			_nom = nom ?? new GeoPoint(); _nomN = nomNormal ?? new GeoVector();
			ProbeRadius = probeRadius;
		}

		public GeoPoint GetActPoint() => _act;
		public GeoVector GetActNormal() => _actN;
		public GeoPoint GetNomPoint() => _nom;
		public GeoVector GetNomNormal() => _nomN;
	}

	public class ProbePointCollection : Collection<ProbePoint> { }

	/// <summary>A probe-compensated point.</summary>
	public class CompPt
	{
		readonly GeoPoint _act, _nom;
		readonly GeoUnitVector _actN, _nomN;
		public CompPt(GeoPoint act, GeoUnitVector actNormal, GeoPoint nom, GeoUnitVector nomNormal)
		{
			_act = act; _actN = actNormal ?? new GeoUnitVector(); _nom = nom; _nomN = nomNormal ?? new GeoUnitVector();
		}
		public GeoPoint GetActPoint() => _act;
		public GeoUnitVector GetActNormal() => _actN;
		public GeoPoint GetNomPoint() => _nom;
		public GeoUnitVector GetNomNormal() => _nomN;
	}

	public class CompPtCollection : Collection<CompPt> { }

	public interface IMeasurePoints
	{
		void SetProbePoints(ProbePointCollection points);
		CompPtCollection GetCompPts();
	}

	public class ErrorMessage
	{
		public enum Severity { NO_ERROR, INFO, WARNING, SEVERE, FATAL }

		public int ErrorNumber { get; internal set; }
		public string ErrorString { get; internal set; }
		public Severity ErrorSeverity { get; internal set; }
		public string ReplaceableText1 { get; internal set; } = "";
		public string ReplaceableText2 { get; internal set; } = "";
	}

	/// <summary>The engine's message table: number and text with {0}/{1} for the replaceable texts.</summary>
	public class ErrorMessageCollection : Collection<ErrorMessage>
	{
		internal static readonly Dictionary<int, string> Table = new Dictionary<int, string>
		{
			{ 1, "Feature {0} has too few points to evaluate." },
			{ 2, "Feature {0} could not be fitted." },
			{ 3, "Annotation {0} has no feature." },
			{ 4, "Feature type {1} is not supported by annotation {0}." },
			{ 5, "Annotation {0} needs a primary datum." },
			{ 6, "Datum {0} could not be evaluated." },
		};

		public void GetRawErrorMessages()
		{
			Clear();
			foreach (var kv in Table) Add(new ErrorMessage { ErrorNumber = kv.Key, ErrorString = kv.Value, ErrorSeverity = ErrorMessage.Severity.SEVERE });
		}
	}

	public class CommandErrorMessageCollection : Collection<ErrorMessage>
	{
		internal void Add(int number, ErrorMessage.Severity severity, string text1, string text2 = "")
		{
			Add(new ErrorMessage
			{
				ErrorNumber = number, ErrorSeverity = severity, ReplaceableText1 = text1 ?? "", ReplaceableText2 = text2 ?? "",
				ErrorString = string.Format(ErrorMessageCollection.Table[number], text1, text2),
			});
		}
	}

	public enum GdtMCM { at_MMC, at_LMC, at_RFS }

	public enum GdtActualNominal { pERTURBED, aCTUAL, nOMINAL }

	/// <summary>How a feature's actual is fitted to its points.</summary>
	public enum GdtFitAlgorithm { LEAST_SQUARES, MIN_CIRCUMSCRIBED, MAX_INSCRIBED, MIN_ZONE }

	public abstract class GdtFeature
	{
		public string Name { get; set; }

		public bool Evaluate() => EvaluateWithMsgs(new CommandErrorMessageCollection());

		/// <summary>Compensates the probe points and fits the actual (kept when set as an override).</summary>
		public abstract bool EvaluateWithMsgs(CommandErrorMessageCollection msgs);

		/// <summary>Actual position (centre, point on axis or plane), actual direction, both null when not known.</summary>
		internal virtual V3? ActCenter => null;
		internal virtual V3? ActDir => null;
		internal virtual V3? NomCenter => null;
		internal virtual V3? NomDir => null;
		/// <summary>True for axis features (cylinder, cone, line), false for surfaces with a normal.</summary>
		internal virtual bool IsAxis => false;
		internal virtual double? ActSize => null;
		internal virtual double? NomSize => null;
		internal virtual List<V3> Points => new List<V3>();
		internal virtual List<CompPt> Comp => new List<CompPt>();
	}

	/// <summary>Shape features measured by probe points.</summary>
	public abstract class GdtMeasuredFeature : GdtFeature, IMeasurePoints
	{
		ProbePointCollection _probe = new ProbePointCollection();
		CompPtCollection _comp = new CompPtCollection();
		internal bool HasActual;
		bool _actualOverride;

		public bool IsInner { get; set; }
		public GdtFitAlgorithm FitAlgorithm { get; set; } = GdtFitAlgorithm.LEAST_SQUARES;

		public void SetProbePoints(ProbePointCollection points)
		{
			_probe = points ?? new ProbePointCollection();
			_comp = new CompPtCollection();
			if (!_actualOverride) HasActual = false;
		}

		public CompPtCollection GetCompPts() => _comp;

		internal void SetActualOverride() { HasActual = _actualOverride = true; }

		public override bool EvaluateWithMsgs(CommandErrorMessageCollection msgs)
		{
			_comp = new CompPtCollection();
			foreach (var pp in _probe)
			{
				var act = pp.GetActPoint().V;
				var n = pp.GetActNormal().V;
				var nn = pp.GetNomNormal().V;
				var surf = n.Len > 0 ? act - n.Unit() * pp.ProbeRadius : act;
				var cn = n.Len > 0 ? n.Unit() : nn.Unit();
				_comp.Add(new CompPt(GeoPoint.Of(surf), new GeoUnitVector(cn.X, cn.Y, cn.Z), pp.GetNomPoint(), new GeoUnitVector(nn.X, nn.Y, nn.Z)));
			}
			if (_actualOverride) return true;
			if (_comp.Count < MinPoints)
			{
				msgs?.Add(1, ErrorMessage.Severity.SEVERE, Name);
				return false;
			}
			HasActual = Fit(Points, Kind);
			if (!HasActual) msgs?.Add(2, ErrorMessage.Severity.SEVERE, Name);
			return HasActual;
		}

		internal FitKind Kind => (FitKind)(int)FitAlgorithm;
		internal override List<V3> Points => _comp.Select(c => c.GetActPoint().V).ToList();
		internal override List<CompPt> Comp => _comp.ToList();
		internal abstract int MinPoints { get; }
		internal abstract bool Fit(List<V3> pts, FitKind kind);

		/// <summary>Signed distances of points to the actual shape.</summary>
		internal abstract double[] Deviations(List<V3> pts);

		/// <summary>Form zone: spread of the deviations about the least-squares or minimum-zone shape.</summary>
		internal virtual double FormZone(List<V3> pts, bool minZone)
		{
			var d = Deviations(pts);
			return d.Length == 0 ? 0 : d.Max() - d.Min();
		}
	}

	public class GdtPlane : GdtMeasuredFeature
	{
		GeoPlane _nom = new GeoPlane(), _act;
		internal V3 Longitude;
		public double NomLength { get; set; }
		public double NomWidth { get; set; }

		public void SetNomPlane(GeoPlane p) { _nom = p; }
		public void SetActPlane(GeoPlane p) { _act = p; SetActualOverride(); }
		public GeoPlane GetActPlane() => _act;
		public void SetNomLongitude(GeoUnitVector v) { Longitude = v.V; }

		internal override int MinPoints => 3;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			if (!Fits.Plane(pts, out V3 o, out V3 n)) return false;
			if (_nom.HasAxis && n.Dot(_nom.Axis) < 0) n = -n;
			_act = new GeoPlane(); _act.XYZIJK(o.X, o.Y, o.Z, n.X, n.Y, n.Z);
			return true;
		}
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => (p - _act.Origin).Dot(_act.Axis)).ToArray();
		internal override double FormZone(List<V3> pts, bool minZone)
		{
			double lsq = base.FormZone(pts, false);
			if (!minZone || pts.Count < 4) return lsq;
			Pca.Frame(_act.Axis, out V3 ex, out V3 ey);
			Func<double[], double> zone = z => { var n = (_act.Axis + ex * z[0] + ey * z[1]).Unit(); var d = pts.Select(p => p.Dot(n)).ToList(); return d.Max() - d.Min(); };
			return Math.Min(lsq, zone(Solve.NelderMead(zone, new double[2], new[] { 1e-3, 1e-3 })));
		}
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
		internal override V3? NomCenter => _nom.Origin;
		internal override V3? NomDir => _nom.HasAxis ? _nom.Axis : null;
	}

	public class GdtCircle : GdtMeasuredFeature
	{
		GeoCircle _nom = new GeoCircle(), _act;
		public void SetNomCircle(GeoCircle c) { _nom = c; }
		public void SetActCircle(GeoCircle c) { _act = c; SetActualOverride(); }
		public GeoCircle GetActCircle() => _act;
		/// <summary>When set, least-squares fits keep this radius.</summary>
		public double? FixedRadius { get; set; }

		internal override int MinPoints => 3;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			if (!Fits.Circle(pts, kind, out V3 c, out V3 n, out double r, FixedRadius)) return false;
			if (_nom.HasAxis && n.Dot(_nom.Axis) < 0) n = -n;
			_act = new GeoCircle(); _act.XYZIJKR(c.X, c.Y, c.Z, n.X, n.Y, n.Z, r);
			return true;
		}
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => { var w = p - _act.Origin; return (w - _act.Axis * w.Dot(_act.Axis)).Len - _act.R; }).ToArray();
		internal override double FormZone(List<V3> pts, bool minZone)
		{
			if (!minZone) return base.FormZone(pts, false);
			var ax = _act.Axis; Pca.Frame(ax, out V3 ex, out V3 ey);
			Func<double[], double> zone = z => { var c = _act.Origin + ex * z[0] + ey * z[1]; var d = pts.Select(p => { var w = p - c; return (w - ax * w.Dot(ax)).Len; }).ToList(); return d.Max() - d.Min(); };
			return Math.Min(base.FormZone(pts, false), zone(Solve.NelderMead(zone, new double[2], new[] { _act.R * 1e-3 + 1e-9, _act.R * 1e-3 + 1e-9 })));
		}
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
		internal override V3? NomCenter => _nom.Origin;
		internal override V3? NomDir => _nom.HasAxis ? _nom.Axis : null;
		internal override double? ActSize => _act == null ? null : 2 * _act.R;
		internal override double? NomSize => 2 * _nom.R;
	}

	public class GdtCylinder : GdtMeasuredFeature
	{
		GeoCylinder _nom = new GeoCylinder(), _act;
		public void SetNomCylinder(GeoCylinder c) { _nom = c; }
		public void SetActCylinder(GeoCylinder c) { _act = c; SetActualOverride(); }
		public GeoCylinder GetActCylinder() => _act;
		public double? FixedRadius { get; set; }
		/// <summary>When set, fits keep the nominal axis direction.</summary>
		public bool FixedOrientation { get; set; }

		internal override int MinPoints => 5;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			V3? hint = _nom.HasAxis ? _nom.Axis : null;
			if (!Fits.Cylinder(pts, kind, hint, FixedRadius, out V3 o, out V3 d, out double r)) return false;
			if (FixedOrientation && hint.HasValue)
			{
				d = hint.Value;
				var rd = pts.Select(p => { var w = p - o; return (w - d * w.Dot(d)).Len; }).ToArray();
				r = FixedRadius ?? rd.Average();
			}
			if (hint.HasValue && d.Dot(hint.Value) < 0) d = -d;
			// axis point nearest the centroid of the points
			var c = Pca.Centroid(pts); o = o + d * (c - o).Dot(d);
			_act = new GeoCylinder(); _act.XYZIJKR(o.X, o.Y, o.Z, d.X, d.Y, d.Z, r);
			return true;
		}
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => { var w = p - _act.Origin; return (w - _act.Axis * w.Dot(_act.Axis)).Len - _act.R; }).ToArray();
		internal override double FormZone(List<V3> pts, bool minZone)
		{
			if (!minZone) return base.FormZone(pts, false);
			Fits.Cylinder(pts, FitKind.MinZone, _act.Axis, null, out V3 o, out V3 d, out double r);
			var dd = pts.Select(p => { var w = p - o; return (w - d * w.Dot(d)).Len; }).ToList();
			return Math.Min(base.FormZone(pts, false), dd.Max() - dd.Min());
		}
		internal override bool IsAxis => true;
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
		internal override V3? NomCenter => _nom.Origin;
		internal override V3? NomDir => _nom.HasAxis ? _nom.Axis : null;
		internal override double? ActSize => _act == null ? null : 2 * _act.R;
		internal override double? NomSize => 2 * _nom.R;
	}

	public class GdtSphere : GdtMeasuredFeature
	{
		GeoSphere _nom = new GeoSphere(), _act;
		public void SetNomSphere(GeoSphere s) { _nom = s; }
		public void SetActSphere(GeoSphere s) { _act = s; SetActualOverride(); }
		public GeoSphere GetActSphere() => _act;

		internal override int MinPoints => 4;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			if (!Fits.Sphere(pts, out V3 c, out double r)) return false;
			_act = new GeoSphere(); _act.XYZR(c.X, c.Y, c.Z, r);
			return true;
		}
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => (p - _act.Origin).Len - _act.R).ToArray();
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? NomCenter => _nom.Origin;
		internal override double? ActSize => _act == null ? null : 2 * _act.R;
		internal override double? NomSize => 2 * _nom.R;
	}

	public class GdtCone : GdtMeasuredFeature
	{
		GeoCone _nom = new GeoCone(), _act;
		public void SetNomCone(GeoCone c) { _nom = c; }
		public void SetActCone(GeoCone c) { _act = c; SetActualOverride(); }
		public GeoCone GetActCone() => _act;
		/// <summary>When set, the fit starts from the nominal cone (apex, axis, angle) instead of from the points alone.</summary>
		public bool StartFromNominal { get; set; }

		internal override int MinPoints => 6;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			bool hint = StartFromNominal && _nom.HasAxis;
			if (!Fits.Cone(pts, hint ? _nom.Origin : null, hint ? _nom.Axis : null, hint ? _nom.FullAngle : null,
			               out V3 apex, out V3 axis, out double angle)) return false;
			_act = new GeoCone(); _act.XYZIJKA(apex.X, apex.Y, apex.Z, axis.X, axis.Y, axis.Z, angle);
			return true;
		}
		internal override double[] Deviations(List<V3> pts)
		{
			double s = Math.Sin(_act.FullAngle / 2), c = Math.Cos(_act.FullAngle / 2);
			return pts.Select(p => { var w = p - _act.Origin; double h = w.Dot(_act.Axis); return (w - _act.Axis * h).Len * c - h * s; }).ToArray();
		}
		internal override bool IsAxis => true;
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
		internal override V3? NomCenter => _nom.Origin;
		internal override V3? NomDir => _nom.HasAxis ? _nom.Axis : null;
	}

	public class GdtEllipse : GdtMeasuredFeature
	{
		GeoEllipse _nom = new GeoEllipse(), _act;
		public void SetNomEllipse(GeoEllipse e) { _nom = e; }
		public void SetActEllipse(GeoEllipse e) { _act = e; SetActualOverride(); }
		public GeoEllipse GetActEllipse() => _act;

		internal override int MinPoints => 5;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			if (!Fits.Ellipse(pts, out V3 c, out V3 n, out V3 major, out double a, out double b)) return false;
			if (_nom.HasAxis && n.Dot(_nom.Axis) < 0) n = -n;
			_act = new GeoEllipse(); _act.XYZIJK(c.X, c.Y, c.Z, n.X, n.Y, n.Z, major.X, major.Y, major.Z, 2 * a, 2 * b);
			return true;
		}
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => { var g = new GeoUnitVector(); var q = _act.Project(GeoPoint.Of(p), g); return (p - q.V).Dot(g.V); }).ToArray();
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
		internal override V3? NomCenter => _nom.Origin;
		internal override V3? NomDir => _nom.HasAxis ? _nom.Axis : null;
	}

	/// <summary>Slot feature (closed round, closed square or open).</summary>
	public class GdtSlot : GdtMeasuredFeature
	{
		public enum GdtSlotShape { ROUND, SQUARE, OPEN }
		GeoClosedSlot _act;
		public GdtSlotShape Shape { get; set; }
		public GeoClosedSlot GetActSlot() => _act;

		internal override int MinPoints => 5;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			var shape = Shape == GdtSlotShape.SQUARE ? SlotShape.Square : Shape == GdtSlotShape.OPEN ? SlotShape.Open : SlotShape.Round;
			if (!Fits.Slot(pts, shape, out V3 c, out V3 n, out V3 l, out double len, out double wid)) return false;
			_act = new GeoClosedSlot();
			_act.XYZIJK(Shape == GdtSlotShape.OPEN ? GeoClosedSlot.GdtClosedSlotType.Open : GeoClosedSlot.GdtClosedSlotType.Closed,
			            c.X, c.Y, c.Z, n.X, n.Y, n.Z, l.X, l.Y, l.Z, len, wid);
			return true;
		}
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => { var g = new GeoUnitVector(); var q = _act.Project(GeoPoint.Of(p), g); return (p - q.V).Dot(g.V); }).ToArray();
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
		internal override double? ActSize => _act?.Width;
	}

	public class GdtTorus : GdtMeasuredFeature
	{
		GeoTorus _nom = new GeoTorus(), _act;
		public void SetNomTorus(GeoTorus t) { _nom = t; }
		public GeoTorus GetActTorus() => _act;

		internal override int MinPoints => 7;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			if (!Fits.Torus(pts, _nom.HasAxis ? _nom.Axis : null, out V3 c, out V3 d, out double R, out double r)) return false;
			if (_nom.HasAxis && d.Dot(_nom.Axis) < 0) d = -d;
			_act = new GeoTorus(); _act.XYZIJK(c.X, c.Y, c.Z, d.X, d.Y, d.Z, R, r);
			return true;
		}
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => { var g = new GeoUnitVector(); var q = _act.Project(GeoPoint.Of(p), g); return (p - q.V).Dot(g.V); }).ToArray();
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
	}

	/// <summary>A line (axis) feature bounded by a bottom and a top plane.</summary>
	public class GdtAxis : GdtMeasuredFeature
	{
		GeoLine _nom = new GeoLine(), _act;
		GeoPlane _nomBottom, _nomTop, _actBottom, _actTop;
		public void SetNomLine(GeoLine l) { _nom = l; }
		public void SetActLine(GeoLine l) { _act = l; SetActualOverride(); }
		public GeoLine GetActLine() => _act;
		public void SetNomBottom(GeoPlane p) { _nomBottom = p; }
		public void SetNomTop(GeoPlane p) { _nomTop = p; }
		public void SetActBottom(GeoPlane p) { _actBottom = p; }
		public void SetActTop(GeoPlane p) { _actTop = p; }

		internal override int MinPoints => 2;
		internal override bool Fit(List<V3> pts, FitKind kind)
		{
			if (!Fits.Line(pts, out V3 o, out V3 d)) return false;
			if (_nom.HasAxis && d.Dot(_nom.Axis) < 0) d = -d;
			_act = new GeoLine(); _act.XYZIJK(o.X, o.Y, o.Z, d.X, d.Y, d.Z);
			return true;
		}
		/// <summary>Distances from the line (unsigned).</summary>
		internal override double[] Deviations(List<V3> pts) => pts.Select(p => { var w = p - _act.Origin; return (w - _act.Axis * w.Dot(_act.Axis)).Len; }).ToArray();
		internal override bool IsAxis => true;
		internal override V3? ActCenter => _act?.Origin;
		internal override V3? ActDir => _act?.Axis;
		internal override V3? NomCenter => _nom.Origin;
		internal override V3? NomDir => _nom.HasAxis ? _nom.Axis : null;
	}

	/// <summary>A free-form surface (CAD face): only its probe points' nominal points and normals describe it.</summary>
	public class GdtSurface : GdtMeasuredFeature
	{
		internal override int MinPoints => 1;
		internal override bool Fit(List<V3> pts, FitKind kind) => true;
		internal override double[] Deviations(List<V3> pts) => Comp.Select(c => (c.GetActPoint().V - c.GetNomPoint().V).Dot(c.GetNomNormal().V)).ToArray();
	}

	public class GdtAppliedFeature
	{
		public GdtFeature Feature { get; }
		public GdtActualNominal Use { get; }
		public GdtAppliedFeature(GdtFeature feature, GdtActualNominal use) { Feature = feature; Use = use; }
	}

	public class GdtAppliedFeatureCollection : Collection<GdtAppliedFeature> { }

	/// <summary>Several features evaluated as one (e.g. a hole pattern).</summary>
	public class GdtPattern : GdtFeature
	{
		internal List<GdtFeature> Subs = new List<GdtFeature>();
		public void SetSubFeatures(GdtAppliedFeatureCollection subs) { Subs = subs.Select(s => s.Feature).ToList(); }

		public override bool EvaluateWithMsgs(CommandErrorMessageCollection msgs)
		{
			bool ok = Subs.Count > 0;
			foreach (var s in Subs) ok &= s.EvaluateWithMsgs(msgs);
			return ok;
		}
		internal override List<V3> Points => Subs.SelectMany(s => s.Points).ToList();
		internal override List<CompPt> Comp => Subs.SelectMany(s => s.Comp).ToList();
	}

	public class GdtDatum
	{
		public string Name { get; set; }
		public GdtFeature Feature { get; set; }
	}

	public class GdtAppliedDatum
	{
		public GdtDatum Datum { get; }
		public GdtMCM Modifier { get; }
		public GdtAppliedDatum(GdtDatum datum, GdtMCM modifier) { Datum = datum; Modifier = modifier; }
	}

	public class GdtAppliedDatumCollection : Collection<GdtAppliedDatum> { }
}
