using GARSALIA.Core;
using GARSALIA.CADAlignment;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public abstract class AlignmentBehavior
	{
		/// <summary>
		/// Describes this alignment type, i.e. 3-2-1, all points, etc.
		/// </summary>
		public abstract string DescriptiveName { get; }

		/// <summary>
		/// Returns a transform that adjusts the instrument so the measurements line up with the nominal inputs, and whether the instrument
		/// should be adjusted with it.  If the alignment was not successful, the transform may be null.
		/// </summary>
		public virtual (NScalingTransform newTransform, bool shouldAdjustInstrument) PerformAlignment(Alignment align, CancellationTokenSource cancelToken)
		{
			// The base behavior never aligns. It returns a null transform, which Compute treats as
			// a failed fit.
			return (null, false);
		}

		/// <summary>
		/// Only nominals and actuals are created here. Derived behaviors may add further
		/// containers.
		/// </summary>
		public virtual void MakeInputContainers(Alignment align)
		{
			// get the two basic containers in there
			align.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.NominalTargets);
			align.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.MeasuredTargets);
		}

		public AlignmentSettingsBase Settings
		{
			get { return settings; }
			set { settings = value; }
		}

		protected AlignmentSettingsBase settings = new AlignmentSettingsBase();

		#region AlignmentUtilities

		/// <summary>
		/// Rough fit chosen by point count. One point gives a translation only, two points align a
		/// line, and three or more run a full best fit. It returns false when nothing usable
		/// remains or the fit fails.
		/// </summary>
		protected static bool PerformApproximateAlignment(List<BestFitPoint> ptsIn, out NScalingTransform alignmentTransform, out FitResults results, out ErrorSet errorSet, out string resultsStr)
		{
			alignmentTransform = null;
			results = null;
			errorSet = null;
			resultsStr = null;

			// keep only the points that have at least one non-zero weight component.
			List<BestFitPoint> pts = new List<BestFitPoint>();
			foreach (BestFitPoint bfp in ptsIn)
			{
				// Points with every weight component zero are dropped. The kept points are copied,
				// so the caller's list is not modified.
				if (bfp.weight.GetNumNonZeroComponents() >= 1)
				{
					pts.Add(bfp.MakeCopy());
				}
			}
			
			if (pts.Count < 1)
				return false;
			
			if (pts.Count == 1)
			{
				// when there is a single point, the approximate alignment restricts it to a translation only.
				BestFitPoint pt = pts[0];
				// The translation moves the actual onto the nominal. For example, nominal (1,2,3)
				// and actual (0,2,1) give a translation of (1,0,2). Rotation and scale are left
				// unchanged.
				NVector tv = pt.nominal - pt.actual;
				alignmentTransform = new NScalingTransform();
				alignmentTransform.SetTranslation(tv);
				
				resultsStr = "Approximate:  Single Point rough fit used.";
				results = new FitResults() {Count = 1};
				return true;
			}
			
			if (pts.Count == 2)
			{
				// when there are two points, align the line through the nominals with the line through the actuals.
				BestFitPoint pt0 = pts[0];
				BestFitPoint pt1 = pts[1];
				NVector v1 = pt0.nominal;
				NVector v2 = pt1.nominal;
				NVector m3 = pt0.actual;
				NVector m4 = pt1.actual;

				// Each pair defines a frame with its origin at the first point and its Z axis
				// toward the second point. Rotation about that axis is not constrained by two
				// points.
				NTransform t1=new NTransform();
				t1.SetOriginAndZAxis(v1, new NUnitVector(v2 - v1));
				NTransform t2=new NTransform();
				t2.SetOriginAndZAxis(m3, new NUnitVector(m4 - m3));
				alignmentTransform = new NScalingTransform();
				// Maps the frame built on the actuals onto the frame built on the nominals, so m3
				// lands on v1 and the m3-to-m4 direction follows v1-to-v2.
				alignmentTransform.Set(t1 * !t2);
				
				resultsStr = "Approximate:  Two Point rough fit used.";
				results = new FitResults() {Count = 2};
				return true;
			}

			// With IgnoreWeights set, weights are used only for the filtering above, not in the
			// fit itself.
			BestFitPointsToPoints trans = new BestFitPointsToPoints() {points = pts, IgnoreWeights = true};
			// if three or more points, fit them together.
			if(!trans.Guess())
				return false;
			if (!trans.RunFit())
				return false;
			
			alignmentTransform = trans.trans;
			// Only this branch produces an error set. The one- and two-point cases leave errorSet
			// null.
			resultsStr = $"Best fit with {pts.Count} points.";
			results = trans.GetStatistics();
			errorSet = BestFitPointsHelper.GetErrorSetFromFit(trans);
			return true;
		}

		#region vector group / error cloud output
		public virtual bool OnVectorGroupOptionEnabled(Alignment align)
		{
			return false;
		}
		
		/// <summary>
		/// The flag is cleared first, so the alignment can see that no group was filled whenever
		/// vector output is off.
		/// </summary>
		protected void MakeVectorGroupIfNeeded(Alignment align)
		{
			align.madeAVectorGroup = false;
			if (!Settings.MakeVectorGroup)
				return;

			align.GetVectorGroupOrAdd().SetVectors(errorVectors);
			align.madeAVectorGroup = true;
		}

		/// <summary>
		/// Shared error vectors that the behavior fills and that are pushed into the vector group.
		/// </summary>
		protected GarsaliaThreadSafeList<VectorGroupItem> errorVectors = new GarsaliaThreadSafeList<VectorGroupItem>();
		#endregion vector output
			
		#endregion AlignmentUtilities

		public virtual void PostDeserialize(Alignment align)
		{
			// Rebuilds the error vector list when it is null after deserialization.
			if (errorVectors == null)
				errorVectors = new GarsaliaThreadSafeList<VectorGroupItem>();
		}
	}
}
