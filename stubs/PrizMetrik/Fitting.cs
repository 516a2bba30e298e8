// Stand-in for PrizMetrik's fitting core (not served): least-squares fits by Levenberg-Marquardt with finite
// differences on MathNet.Numerics, and min/max/zone fits by Nelder-Mead. Internal; used by GdtAnalysis features.
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using PrizMetrik.Geometry;

namespace PrizMetrik.GdtAnalysis
{
	internal static class Solve
	{
		/// <summary>Minimises the sum of squared residuals from x0.</summary>
		public static double[] LM(Func<double[], double[]> res, double[] x0, int maxIter = 200)
		{
			var x = (double[])x0.Clone();
			var r = res(x);
			double cost = SumSq(r), lambda = 1e-3;
			for (int it = 0; it < maxIter; it++)
			{
				int n = x.Length, m = r.Length;
				var J = Matrix<double>.Build.Dense(m, n);
				for (int j = 0; j < n; j++)
				{
					double h = 1e-7 * Math.Max(1.0, Math.Abs(x[j]));
					var xp = (double[])x.Clone(); xp[j] += h;
					var xm = (double[])x.Clone(); xm[j] -= h;
					var rp = res(xp); var rm = res(xm);
					for (int i = 0; i < m; i++) J[i, j] = (rp[i] - rm[i]) / (2 * h);
				}
				var JtJ = J.TransposeThisAndMultiply(J);
				var g = J.TransposeThisAndMultiply(Vector<double>.Build.Dense(r));
				bool improved = false;
				for (int k = 0; k < 20 && !improved; k++)
				{
					var A = JtJ.Clone();
					for (int j = 0; j < n; j++) A[j, j] += lambda * Math.Max(JtJ[j, j], 1e-12);
					var d = A.Svd(true).Solve(-g);
					var xn = x.Select((v, j) => v + d[j]).ToArray();
					var rn = res(xn);
					double cn = SumSq(rn);
					if (!double.IsNaN(cn) && cn < cost)
					{
						bool done = cost - cn < 1e-15 * (1 + cost) && d.L2Norm() < 1e-12 * (1 + Norm(x));
						x = xn; r = rn; cost = cn; lambda = Math.Max(lambda / 10, 1e-12); improved = true;
						if (done) return x;
					}
					else lambda *= 10;
				}
				if (!improved) break;
			}
			return x;
		}

		/// <summary>Nelder-Mead minimum of f from x0 with initial step sizes.</summary>
		public static double[] NelderMead(Func<double[], double> f, double[] x0, double[] step, int maxIter = 4000)
		{
			int n = x0.Length;
			var pts = new double[n + 1][];
			var val = new double[n + 1];
			pts[0] = (double[])x0.Clone();
			for (int i = 0; i < n; i++) { pts[i + 1] = (double[])x0.Clone(); pts[i + 1][i] += step[i]; }
			for (int i = 0; i <= n; i++) val[i] = f(pts[i]);
			for (int it = 0; it < maxIter; it++)
			{
				var order = Enumerable.Range(0, n + 1).OrderBy(i => val[i]).ToArray();
				pts = order.Select(i => pts[i]).ToArray(); val = order.Select(i => val[i]).ToArray();
				if (Math.Abs(val[n] - val[0]) < 1e-13 * (1 + Math.Abs(val[0])) && it > 10) break;
				var c = new double[n];
				for (int i = 0; i < n; i++) for (int j = 0; j < n; j++) c[j] += pts[i][j] / n;
				Func<double, double[]> along = t => c.Select((cj, j) => cj + t * (pts[n][j] - cj)).ToArray();
				var xr = along(-1); double fr = f(xr);
				if (fr < val[0])
				{
					var xe = along(-2); double fe = f(xe);
					if (fe < fr) { pts[n] = xe; val[n] = fe; } else { pts[n] = xr; val[n] = fr; }
				}
				else if (fr < val[n - 1]) { pts[n] = xr; val[n] = fr; }
				else
				{
					var xc = along(fr < val[n] ? -0.5 : 0.5); double fc = f(xc);
					if (fc < Math.Min(fr, val[n])) { pts[n] = xc; val[n] = fc; }
					else
						for (int i = 1; i <= n; i++)
						{
							pts[i] = pts[i].Select((v, j) => pts[0][j] + 0.5 * (v - pts[0][j])).ToArray();
							val[i] = f(pts[i]);
						}
				}
			}
			return pts[Enumerable.Range(0, n + 1).OrderBy(i => val[i]).First()];
		}

		public static double SumSq(double[] r) { double s = 0; foreach (var v in r) s += v * v; return s; }
		static double Norm(double[] x) => Math.Sqrt(SumSq(x));
	}

	/// <summary>Point-set helpers: centroid and principal axes (ascending spread).</summary>
	internal static class Pca
	{
		public static V3 Centroid(IList<V3> p) => new V3(p.Average(v => v.X), p.Average(v => v.Y), p.Average(v => v.Z));

		public static V3[] Axes(IList<V3> p, out V3 c)
		{
			var cc = Centroid(p); c = cc;
			var m = Matrix<double>.Build.Dense(3, 3);
			foreach (var v in p)
			{
				var d = new[] { v.X - cc.X, v.Y - cc.Y, v.Z - cc.Z };
				for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] += d[i] * d[j];
			}
			var evd = m.Evd(Symmetricity.Symmetric);
			var idx = Enumerable.Range(0, 3).OrderBy(i => evd.EigenValues[i].Real).ToArray();
			return idx.Select(i => new V3(evd.EigenVectors[0, i], evd.EigenVectors[1, i], evd.EigenVectors[2, i]).Unit()).ToArray();
		}

		/// <summary>Right-handed frame (ex, ey) around z.</summary>
		public static void Frame(V3 z, out V3 ex, out V3 ey) { ex = z.AnyPerp(); ey = z.Cross(ex); }
	}

	/// <summary>Fitted shapes; every fit works on points in mm and gives back its geometry or null.</summary>
	internal static class Fits
	{
		public static bool Plane(IList<V3> p, out V3 o, out V3 n)
		{
			o = n = default(V3);
			if (p.Count < 3) return false;
			var ax = Pca.Axes(p, out o); n = ax[0];
			return true;
		}

		public static bool Line(IList<V3> p, out V3 o, out V3 d)
		{
			o = d = default(V3);
			if (p.Count < 2) return false;
			var ax = Pca.Axes(p, out o); d = ax[2];
			return true;
		}

		/// <summary>Circle in the least-squares plane of the points; kind selects LSQ, min circumscribed, max inscribed or min zone.</summary>
		public static bool Circle(IList<V3> p, FitKind kind, out V3 c, out V3 n, out double r, double? fixedRadius = null)
		{
			c = n = default(V3); r = 0;
			if (p.Count < 3) return false;
			var ax = Pca.Axes(p, out V3 o); n = ax[0];
			V3 ex = ax[2], ey = n.Cross(ex);
			var q = p.Select(v => new[] { (v - o).Dot(ex), (v - o).Dot(ey) }).ToList();
			// algebraic (Kasa) start: x^2 + y^2 = 2 a x + 2 b y + k
			var A = Matrix<double>.Build.Dense(q.Count, 3);
			var B = Vector<double>.Build.Dense(q.Count);
			for (int i = 0; i < q.Count; i++) { A[i, 0] = 2 * q[i][0]; A[i, 1] = 2 * q[i][1]; A[i, 2] = 1; B[i] = q[i][0] * q[i][0] + q[i][1] * q[i][1]; }
			var s = A.Svd(true).Solve(B);
			double[] x = { s[0], s[1], Math.Sqrt(Math.Max(1e-12, s[2] + s[0] * s[0] + s[1] * s[1])) };
			Func<double[], double[]> dist = z => q.Select(v => Math.Sqrt((v[0] - z[0]) * (v[0] - z[0]) + (v[1] - z[1]) * (v[1] - z[1]))).ToArray();
			if (fixedRadius.HasValue)
				x = Solve.LM(z => dist(z).Select(d => d - fixedRadius.Value).ToArray(), new[] { x[0], x[1] }).Concat(new[] { fixedRadius.Value }).ToArray();
			else
				x = Solve.LM(z => dist(z).Select(d => d - z[2]).ToArray(), x);
			if (kind != FitKind.LeastSquares && !fixedRadius.HasValue)
			{
				double step = Math.Max(x[2] * 0.01, 1e-6);
				var cxy = Solve.NelderMead(z => Chebyshev(dist(z), kind), new[] { x[0], x[1] }, new[] { step, step });
				var d = dist(cxy);
				x = new[] { cxy[0], cxy[1], ChebyshevRadius(d, kind) };
			}
			c = o + ex * x[0] + ey * x[1]; r = x[2];
			return r > 0 && !double.IsNaN(r);
		}

		/// <summary>Objective of the non-least-squares fits over the distances from a centre or axis.</summary>
		public static double Chebyshev(double[] d, FitKind kind)
		{
			switch (kind)
			{
				case FitKind.MinCircumscribed: return d.Max();
				case FitKind.MaxInscribed: return -d.Min();
				default: return d.Max() - d.Min();
			}
		}

		public static double ChebyshevRadius(double[] d, FitKind kind)
		{
			switch (kind)
			{
				case FitKind.MinCircumscribed: return d.Max();
				case FitKind.MaxInscribed: return d.Min();
				default: return (d.Max() + d.Min()) / 2;
			}
		}

		public static bool Sphere(IList<V3> p, out V3 c, out double r)
		{
			c = default(V3); r = 0;
			if (p.Count < 4) return false;
			var A = Matrix<double>.Build.Dense(p.Count, 4);
			var B = Vector<double>.Build.Dense(p.Count);
			for (int i = 0; i < p.Count; i++) { A[i, 0] = 2 * p[i].X; A[i, 1] = 2 * p[i].Y; A[i, 2] = 2 * p[i].Z; A[i, 3] = 1; B[i] = p[i].Dot(p[i]); }
			var s = A.Svd(true).Solve(B);
			double[] x = { s[0], s[1], s[2], Math.Sqrt(Math.Max(1e-12, s[3] + s[0] * s[0] + s[1] * s[1] + s[2] * s[2])) };
			x = Solve.LM(z => p.Select(v => (v - new V3(z[0], z[1], z[2])).Len - z[3]).ToArray(), x);
			c = new V3(x[0], x[1], x[2]); r = x[3];
			return r > 0;
		}

		/// <summary>Axis (point, direction) from parameters relative to a base frame.</summary>
		static void Axis(double[] z, V3 o, V3 ex, V3 ey, V3 ez, out V3 pt, out V3 dir)
		{
			dir = (ez + ex * z[0] + ey * z[1]).Unit();
			pt = o + ex * z[2] + ey * z[3];
		}

		static double[] RadialDistances(IList<V3> p, V3 pt, V3 dir) => p.Select(v => { var w = v - pt; return (w - dir * w.Dot(dir)).Len; }).ToArray();

		public static bool Cylinder(IList<V3> p, FitKind kind, V3? axisHint, double? fixedRadius, out V3 o, out V3 d, out double r)
		{
			o = d = default(V3); r = 0;
			if (p.Count < 5) return false;
			var ax = Pca.Axes(p, out V3 c);
			var candidates = new[] { ax[2], ax[0], ax[1] }.ToList();
			if (axisHint.HasValue) candidates.Insert(0, axisHint.Value.Unit());
			double best = double.MaxValue;
			foreach (var ez in candidates)
			{
				Pca.Frame(ez, out V3 ex, out V3 ey);
				double r0 = RadialDistances(p, c, ez).Average();
				Func<double[], double[]> res = z =>
				{
					Axis(z, c, ex, ey, ez, out V3 pt, out V3 dir);
					double rr = fixedRadius ?? z[4];
					return RadialDistances(p, pt, dir).Select(v => v - rr).ToArray();
				};
				// circle fit of the points seen along the axis gives the start
				double[] x = { 0, 0, 0, 0, r0 };
				if (Circle2D(p.Select(v => new[] { (v - c).Dot(ex), (v - c).Dot(ey) }).ToList(), out double cx, out double cy, out double cr))
					x = new[] { 0, 0, cx, cy, cr };
				x = Solve.LM(res, x);
				double cost = Solve.SumSq(res(x));
				if (cost < best)
				{
					best = cost;
					Axis(x, c, ex, ey, ez, out o, out d);
					r = fixedRadius ?? x[4];
					if (kind != FitKind.LeastSquares && !fixedRadius.HasValue)
					{
						var o0 = o; var d0 = d;
						Pca.Frame(d0, out V3 fx, out V3 fy);
						double step = Math.Max(r * 0.01, 1e-6);
						var z = Solve.NelderMead(zz => { Axis(zz, o0, fx, fy, d0, out V3 pt, out V3 dir); return Chebyshev(RadialDistances(p, pt, dir), kind); },
						                         new double[4], new[] { 1e-3, 1e-3, step, step });
						Axis(z, o0, fx, fy, d0, out o, out d);
						r = ChebyshevRadius(RadialDistances(p, o, d), kind);
					}
				}
			}
			return r > 0;
		}

		static bool Circle2D(List<double[]> q, out double cx, out double cy, out double r)
		{
			var A = Matrix<double>.Build.Dense(q.Count, 3);
			var B = Vector<double>.Build.Dense(q.Count);
			for (int i = 0; i < q.Count; i++) { A[i, 0] = 2 * q[i][0]; A[i, 1] = 2 * q[i][1]; A[i, 2] = 1; B[i] = q[i][0] * q[i][0] + q[i][1] * q[i][1]; }
			var s = A.Svd(true).Solve(B);
			cx = s[0]; cy = s[1]; r = Math.Sqrt(Math.Max(0, s[2] + cx * cx + cy * cy));
			return r > 0 && !double.IsNaN(r);
		}

		/// <summary>Cone by apex, axis (opening along it) and full angle in radians.</summary>
		public static bool Cone(IList<V3> p, V3? apexHint, V3? axisHint, double? angleHint, out V3 apex, out V3 axis, out double fullAngle)
		{
			apex = axis = default(V3); fullAngle = 0;
			if (p.Count < 6) return false;
			var ax = Pca.Axes(p, out V3 c);
			var starts = new List<double[]>();
			var frames = new List<V3>();
			if (apexHint.HasValue && axisHint.HasValue && angleHint > 0 && angleHint < Math.PI)
			{
				var ez = axisHint.Value.Unit();
				var w = apexHint.Value - c;
				starts.Add(new[] { 0, 0, 0, 0, w.Dot(ez), angleHint.Value / 2 });
				frames.Add(ez);
				c = c + (w - ez * w.Dot(ez));
			}
			else
				foreach (var cand in new[] { ax[2], ax[0], ax[1] })
				{
					// algebraic start with the axis parallel to cand: x^2 + y^2 = 2 cx x + 2 cy y + C + B z + A z^2
					Pca.Frame(cand, out V3 ex, out V3 ey);
					var M = Matrix<double>.Build.Dense(p.Count, 5);
					var Y = Vector<double>.Build.Dense(p.Count);
					for (int i = 0; i < p.Count; i++)
					{
						var w = p[i] - c; double x = w.Dot(ex), y = w.Dot(ey), z = w.Dot(cand);
						M[i, 0] = 2 * x; M[i, 1] = 2 * y; M[i, 2] = 1; M[i, 3] = z; M[i, 4] = z * z; Y[i] = x * x + y * y;
					}
					var s = M.Svd(true).Solve(Y);
					if (!(s[4] > 1e-12)) continue;
					double k = Math.Sqrt(s[4]), r0 = s[3] / (2 * k);
					var dir = cand;
					if (r0 < 0) { r0 = -r0; k = -k; }
					// radius r0 + k z: the apex sits at z = -r0 / k and the cone opens toward +sign(k)
					double za = -r0 / k;
					if (k < 0) { dir = -cand; k = -k; }
					var apex0 = c + ex * s[0] + ey * s[1] + cand * za;
					var w0 = apex0 - c;
					starts.Add(new[] { 0, 0, w0.Dot(Pick(dir, out _, out _, 0)), w0.Dot(Pick(dir, out _, out _, 1)), w0.Dot(dir), Math.Atan(k) });
					frames.Add(dir);
				}
			double best = double.MaxValue;
			for (int si = 0; si < starts.Count; si++)
			{
				var ez = frames[si];
				V3 ex = Pick(ez, out _, out _, 0), ey = Pick(ez, out _, out _, 1);
				V3 cc = c;
				Func<double[], V3> apexOf = z => cc + ex * z[2] + ey * z[3] + ez * z[4];
				Func<double[], double[]> res = z =>
				{
					var dir = (ez + ex * z[0] + ey * z[1]).Unit();
					var a = apexOf(z);
					double sn = Math.Sin(z[5]), cs = Math.Cos(z[5]);
					return p.Select(v => { var w = v - a; double h = w.Dot(dir); return (w - dir * h).Len * cs - h * sn; }).ToArray();
				};
				var x = Solve.LM(res, starts[si]);
				double cost = Solve.SumSq(res(x));
				if (cost < best && x[5] > 0 && x[5] < Math.PI / 2)
				{
					best = cost;
					axis = (ez + ex * x[0] + ey * x[1]).Unit();
					apex = apexOf(x);
					fullAngle = 2 * x[5];
				}
			}
			return fullAngle > 0;
		}

		static V3 Pick(V3 z, out V3 ex, out V3 ey, int which) { Pca.Frame(z, out ex, out ey); return which == 0 ? ex : ey; }

		/// <summary>Ellipse in the least-squares plane: centre, normal, major direction, semi-axes.</summary>
		public static bool Ellipse(IList<V3> p, out V3 c, out V3 n, out V3 major, out double a, out double b)
		{
			c = n = major = default(V3); a = b = 0;
			if (p.Count < 5) return false;
			var ax = Pca.Axes(p, out V3 o); n = ax[0];
			V3 ex = ax[2], ey = n.Cross(ex);
			var q = p.Select(v => new[] { (v - o).Dot(ex), (v - o).Dot(ey) }).ToList();
			double[] x = { 0, 0, 0, Math.Sqrt(2 * q.Average(v => v[0] * v[0])), Math.Sqrt(2 * q.Average(v => v[1] * v[1])) };
			Func<double[], double[]> res = z =>
			{
				double cs = Math.Cos(z[2]), sn = Math.Sin(z[2]);
				return q.Select(v =>
				{
					double dx = v[0] - z[0], dy = v[1] - z[1], lx = dx * cs + dy * sn, ly = -dx * sn + dy * cs;
					Planar.ClosestOnEllipse(Math.Abs(z[3]), Math.Abs(z[4]), lx, ly, out double ex2, out double ey2, out double nx, out double ny);
					return (lx - ex2) * nx + (ly - ey2) * ny;
				}).ToArray();
			};
			x = Solve.LM(res, x);
			a = Math.Abs(x[3]); b = Math.Abs(x[4]);
			double phi = x[2];
			if (b > a) { double t = a; a = b; b = t; phi += Math.PI / 2; }
			c = o + ex * x[0] + ey * x[1];
			major = ex * Math.Cos(phi) + ey * Math.Sin(phi);
			return a > 0 && b > 0;
		}

		/// <summary>Slot in the least-squares plane: centre, normal, long direction, overall length and width.</summary>
		public static bool Slot(IList<V3> p, SlotShape shape, out V3 c, out V3 n, out V3 longDir, out double length, out double width)
		{
			c = n = longDir = default(V3); length = width = 0;
			if (p.Count < 5) return false;
			var ax = Pca.Axes(p, out V3 o); n = ax[0];
			V3 ex = ax[2], ey = n.Cross(ex);
			var q = p.Select(v => new[] { (v - o).Dot(ex), (v - o).Dot(ey) }).ToList();
			double[] x = { 0, 0, 0, 2 * q.Max(v => Math.Abs(v[0])), 2 * q.Max(v => Math.Abs(v[1])) };
			Func<double[], double[]> res = z =>
			{
				double cs = Math.Cos(z[2]), sn = Math.Sin(z[2]);
				return q.Select(v =>
				{
					double dx = v[0] - z[0], dy = v[1] - z[1], lx = dx * cs + dy * sn, ly = -dx * sn + dy * cs;
					return SlotDistance(shape, Math.Abs(z[3]), Math.Abs(z[4]), lx, ly);
				}).ToArray();
			};
			x = Solve.LM(res, x);
			c = o + ex * x[0] + ey * x[1];
			longDir = ex * Math.Cos(x[2]) + ey * Math.Sin(x[2]);
			length = Math.Abs(x[3]); width = Math.Abs(x[4]);
			return length > 0 && width > 0;
		}

		public static double SlotDistance(SlotShape shape, double length, double width, double px, double py)
		{
			double hl = length / 2, hw = width / 2;
			switch (shape)
			{
				case SlotShape.Open:
					return Math.Abs(py) - hw;
				case SlotShape.Square:
					{
						double dx = Math.Abs(px) - hl, dy = Math.Abs(py) - hw;
						if (dx <= 0 && dy <= 0) return Math.Max(dx, dy);
						return Math.Sqrt(Math.Max(dx, 0) * Math.Max(dx, 0) + Math.Max(dy, 0) * Math.Max(dy, 0));
					}
				default:
					{
						double a = Math.Max(0.0, hl - hw), qx = Math.Max(-a, Math.Min(a, px));
						return Math.Sqrt((px - qx) * (px - qx) + py * py) - hw;
					}
			}
		}

		/// <summary>Torus: centre, axis, major and minor radius.</summary>
		public static bool Torus(IList<V3> p, V3? axisHint, out V3 c, out V3 d, out double major, out double minor)
		{
			c = d = default(V3); major = minor = 0;
			if (p.Count < 7) return false;
			var ax = Pca.Axes(p, out V3 o);
			double best = double.MaxValue;
			foreach (var ez in axisHint.HasValue ? new[] { axisHint.Value.Unit(), ax[0] } : new[] { ax[0] })
			{
				Pca.Frame(ez, out V3 ex, out V3 ey);
				double R0 = p.Average(v => { var w = v - o; return (w - ez * w.Dot(ez)).Len; });
				double r0 = Math.Sqrt(p.Average(v => { var w = v - o; double h = w.Dot(ez), rho = (w - ez * h).Len; return (rho - R0) * (rho - R0) + h * h; }));
				Func<double[], double[]> res = z =>
				{
					var dir = (ez + ex * z[0] + ey * z[1]).Unit();
					var cc = o + ex * z[2] + ey * z[3] + ez * z[4];
					return p.Select(v => { var w = v - cc; double h = w.Dot(dir), rho = (w - dir * h).Len; return Math.Sqrt((rho - z[5]) * (rho - z[5]) + h * h) - z[6]; }).ToArray();
				};
				var x = Solve.LM(res, new[] { 0, 0, 0, 0, 0, R0, Math.Max(r0, 1e-6) });
				double cost = Solve.SumSq(res(x));
				if (cost >= best) continue;
				best = cost;
				d = (ez + ex * x[0] + ey * x[1]).Unit();
				c = o + ex * x[2] + ey * x[3] + ez * x[4];
				major = x[5]; minor = Math.Abs(x[6]);
			}
			return major > 0 && minor > 0;
		}
	}

	internal enum FitKind { LeastSquares, MinCircumscribed, MaxInscribed, MinZone }

	internal enum SlotShape { Round, Square, Open }
}
