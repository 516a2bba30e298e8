/*
 * Aligns a network of instruments that measured shared, named points by finding each instrument's
 * transform relative to the first instrument, which stays fixed and owns no variables.
 * CorrelatePoints must run first: it groups measurements into points and links each measurement
 * back to its point, and the counting, guessing and evaluation code all rely on that.
 * GuessInitialTransforms chains best fits of instruments onto a growing composite of points to
 * seed the transforms. SolveNetwork then hands this object, as an ISolveable, to SystemSolver. The
 * size, variable, perturbation and evaluation members that form that contract share one variable
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Optimization;

namespace GARSALIA.Fitting
{
	public  class NetworkAlignmentSolver : ISolveable
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("NetworkAlignmentSolver");

		private const double perturbLength = 0.0001;
		private const double perturbAngle = 0.0001;
		private const double perturbScale = 0.0001;

		public List<NetworkAlignmentInstrument> Instruments = new List<NetworkAlignmentInstrument>();
		public List<NetworkAlignmentPoint> Points = new List<NetworkAlignmentPoint>();

		public double AverageMeasurementComponentUncertainty;

		/// <summary>
		/// Rebuilds Points from scratch and matches measurements to points by name, ignoring case,
		/// so "P1" and "p1" from two instruments become one point holding both measurements. Each
		/// measurement's Point is set to its group, and the method always returns true.
		/// </summary>
		public  bool CorrelatePoints()
		{
			Points = new List<NetworkAlignmentPoint>();

			foreach (var inst in Instruments)
				foreach (var meas in inst.Measurements)
				{
					var pt = FindPoint(meas.Name);
					if (pt == null)
					{
						pt = new NetworkAlignmentPoint(meas.Name);
						Points.Add(pt);
					}
					pt.Measurements.Add(meas);
					meas.Point = pt;
				}

			return true;
		}

		private NetworkAlignmentPoint FindPoint(string name)
		{
			return Points.FirstOrDefault(networkAlignmentPoint => string.Compare(name, networkAlignmentPoint.Name, true) == 0);
		}

		public  bool SolveNetwork(CancellationTokenSource cancelToken = null)
		{
			// At least two instruments are needed, since the first is the fixed reference and only
			// the others carry unknowns.
			if (Instruments.Count < 2)
				return false;

			ComputeAverageMeasurementUncertainty();

			if (!new SystemSolver(this).Solve())
				return false;

			return true;
		}

		/// <summary>
		/// Collects the length of every component error of every point, in Points order, and
		/// returns null when no point has any, so callers must check for null.
		/// </summary>
		public FitResults  GetFitResults()
		{
			var errors = new List<double>();

			foreach (var point in Points)
				if ((point.ComponentErrors?.Count ?? 0) >= 1)
					errors.AddRange(point.ComponentErrors.Select(ptComponentError => ptComponentError.Length()));

			if (errors.Count <= 0)
				return null;

			return new FitResults(errors);
		}

		private List<NetworkAlignmentInstrument> MovingInstruments
		{
			get
			{
				// The first instrument is left out because it defines the reference frame. Every
				// variable array in this class covers only the remaining instruments, in
				// Instruments order.
				var listToMove = Instruments.MakeCopy();
				if (listToMove.Count > 0)
					listToMove.RemoveAt(0);
				return listToMove;
			}
		}

		public  void GetSystemSize(out int variablesX, out int equationsRhs)
		{
			// Variables are the sum of each moving instrument's own count, and equations the sum
			// of each point's equation count; three instruments with six variables each give
			// variablesX = 12.
			variablesX = MovingInstruments.Sum(networkAlignmentInstrument => networkAlignmentInstrument.GetXVariableCount());

			var numPoints = 0;
			foreach (var networkAlignmentPoint in Points)
			{
				networkAlignmentPoint.GetSystemSize(out _, out var localEquationsRhs);
				numPoints += localEquationsRhs;
			}

			equationsRhs = numPoints;
		}

		public  void GetPerturbationValues(double[] dx)
		{
			var i = 0;
			// Values are written in the same instrument-by-instrument order that GetXFromObject
			// and SetObjectFromX use, so dx[k] belongs to x[k].
			foreach (var inst in MovingInstruments)
				foreach (var perturbationValue in inst.GetXVariablePerturbationValues())
					dx[i++] = perturbationValue;
		}

		public  void GetXFromObject(double[] x)
		{
			var xArray = new List<double>();
			foreach (var inst in MovingInstruments)
			{
				var instX = inst.GetXVariables();
				if (instX != null)
					xArray.AddRange(instX);
			}

			// If the gathered count differs from x.Length, x is left unchanged and nothing reports
			// it.
			if (x.Length != xArray.Count)
				return;

			for (var i = 0; i < x.Length; i++)
				x[i] = xArray[i];
		}

		public  void SetObjectFromX(double[] x)
		{
			var i = 0;
			// i keeps running across instruments: with two moving instruments of six variables
			// each, the first takes x[0..5] and the second x[6..11]. x must hold at least the
			// total count.
			foreach (var inst in MovingInstruments)
			{
				var numVariables = inst.GetXVariableCount();
				var instX = new double[numVariables];
				for (var j = 0; j < numVariables; j++)
					instX[j] = x[i++];
				inst.SetFromXVariables(instX);
			}
		}

		public  void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
		{
			var options = new ParallelOptions
			{
				MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads()
			};
			// Parallel.ForEach returns only after every point has been computed, so the errors
			// read below are complete.
			Parallel.ForEach(Points, options, netPt => { netPt.ComputePoint(); });

			var err = new List<double>();

			// Residuals are flattened in Points order, three per component error as x, y, z; two
			// points with two and one component errors give nine values. A length mismatch with
			// rhsResult leaves it untouched.
			foreach (var networkAlignmentPoint in Points)
				if (networkAlignmentPoint.ComponentErrors != null)
					foreach (var ptComponentError in networkAlignmentPoint.ComponentErrors)
					{
						err.Add(ptComponentError.x);
						err.Add(ptComponentError.y);
						err.Add(ptComponentError.z);
					}

			if (rhsResult.Length != err.Count)
				return;

			for (var i = 0; i < rhsResult.Length; i++)
				rhsResult[i] = err[i];
		}

		/// <summary>
		/// Pools the components of every measurement uncertainty that is set, across all
		/// instruments, and averages them as one flat list. Measurements without an uncertainty are
		/// skipped.
		/// </summary>
		private void  ComputeAverageMeasurementUncertainty()
		{
			var uncertaintyComponents = new List<double>();
			foreach (var networkAlignmentInstrument in Instruments)
				foreach (var measurement in networkAlignmentInstrument.Measurements)
					if (measurement.MeasurementUncertaintyInMeasurementFrame is not null)
						uncertaintyComponents.AddRange(measurement.MeasurementUncertaintyInMeasurementFrame.ToArray());

			AverageMeasurementComponentUncertainty = uncertaintyComponents.Avg();

			logger.Info($"Average component uncertainty = {AverageMeasurementComponentUncertainty}");
		}

		/// <summary>
		/// Returns false with fewer than two instruments or when no pair shares at least three
		/// points; otherwise it updates DeltaTrans on the instruments it can fit.
		/// </summary>
		public  bool  GuessInitialTransforms()
		{
			if (Instruments.Count < 2)
				return false;

			var (firstInstrument, secondInstrument) = FindInstrumentsWithMostCommonPoints();

			if (firstInstrument == null || secondInstrument == null)
				return false;


			// The composite group starts from the first instrument of the best pair, with its
			// points placed at their measured world positions.
			var compInstrument = firstInstrument;
			var compPoints = new List<NetworkAlignmentPoint>();

			foreach (var networkAlignmentMeasurement in compInstrument.Measurements)
			{
				compPoints.Add(networkAlignmentMeasurement.Point);
				networkAlignmentMeasurement.Point.ComputedPointInWorld = networkAlignmentMeasurement.GetMeasuredPointInWorld();
			}

			logger.Info($"Composite group started with {compInstrument.Name}, with {compPoints.Count} points.");


			// The second instrument of the pair is moved to the front so it is tried first,
			// because it shares the most points with the composite.
			var instToFitList = Instruments.ToList();
			instToFitList.Remove(firstInstrument);
			instToFitList.Remove(secondInstrument);
			instToFitList.Insert(0, secondInstrument);

			var fitChanged = true;
			// Passes repeat while the previous pass fitted something, because each fit adds points
			// that may give a skipped instrument enough overlap. Instruments that never reach
			// three common points keep their transform.
			while (fitChanged && instToFitList.Any())
			{
				fitChanged = false;
				for (var i = 0; i < instToFitList.Count; i++)
				{
					var instToFit = instToFitList[i];
					var b = new BestFitPointsToPoints();
					foreach (var networkAlignmentPoint in compPoints)
					{
						// When an instrument measured a point more than once, only its first
						// measurement is used as the actual position.
						var matchingInstMeasurements = networkAlignmentPoint.Measurements
							.Where(m => m.SourceInstrument == instToFit)
							.ToList();
						if (matchingInstMeasurements.Any())
						{
							b.points.Add(new BestFitPoint()
							{
								name = networkAlignmentPoint.Name,
								nominal = networkAlignmentPoint.ComputedPointInWorld,
								actual = matchingInstMeasurements.First().GetMeasuredPointInWorld()
							});
						}
					}

					// Three common points are the fewest a fit is tried with, and both Guess and
					// RunFit must succeed.
					if (b.points.Count >= 3 && b.Guess() && b.RunFit())
					{
						var stats = b.GetStatistics();

						// The fit transform is applied on top of the instrument's existing
						// transform.
						instToFit.DeltaTrans = b.trans * instToFit.DeltaTrans;

						// Points new to the composite are placed from this instrument's
						// measurements, read after DeltaTrans was updated. Points already in the
						// group keep their positions.
						foreach (var m in instToFit.Measurements)
						{
							if (!compPoints.Contains(m.Point))
							{
								compPoints.Add(m.Point);
								m.Point.ComputedPointInWorld = m.GetMeasuredPointInWorld();
							}
						}

						logger.Info($"Fit {instToFit.Name} to composite group.  {b.points.Count} common points.  RMS = {stats.Rms}");

						fitChanged = true;
						// The i-- makes the loop revisit the index that the next instrument slides
						// into after removal.
						instToFitList.RemoveAt(i--);
					}
				}
			}

			// Instrument 0 is the fixed reference, so if it was fitted to the group, every
			// instrument and group point is moved back by the inverse of its fit.
			var toReference = !Instruments[0].DeltaTrans;
			foreach (var inst in Instruments)
				inst.DeltaTrans = toReference * inst.DeltaTrans;
			foreach (var networkAlignmentPoint in compPoints)
				networkAlignmentPoint.ComputedPointInWorld = toReference * networkAlignmentPoint.ComputedPointInWorld;

			return true;
		}

		/// <summary>
		/// Tries every unordered pair once, so four instruments give six pairs. The strict
		/// comparison keeps the earliest pair on ties, and fewer than three shared points yields
		/// two nulls.
		/// </summary>
		private (NetworkAlignmentInstrument? firstInstrument, NetworkAlignmentInstrument? secondInstrument) FindInstrumentsWithMostCommonPoints()
		{
			NetworkAlignmentInstrument? bestA = null, bestB = null;
			var bestCount = 0;
			for (var instIndex = 0; instIndex < Instruments.Count - 1; instIndex++)
				for (var instIndexB = instIndex + 1; instIndexB < Instruments.Count; instIndexB++)
				{
					var instA = Instruments[instIndex];
					var instB = Instruments[instIndexB];

					var commonCount = GetNumberOfCommonPoints(instA, instB);
					if (commonCount > bestCount)
					{
						bestA = instA;
						bestB = instB;
						bestCount = commonCount;
					}
				}
			if (bestCount >= 3)
				return (bestA, bestB);
			return (null, null);
		}

		private int GetNumberOfCommonPoints(NetworkAlignmentInstrument instA, NetworkAlignmentInstrument instB)
		{
			// Counts points that have at least one measurement from each instrument, using the
			// Points built by CorrelatePoints.
			return Points.Count(pt =>
				pt.Measurements.Any(m => m.SourceInstrument == instA) &&
				pt.Measurements.Any(m => m.SourceInstrument == instB));
		}
	}
}
