/*
 * Holds one cross-section cut: the section plane and its plane toy, the plane–model intersection
 * and fit results, and a count of rejected outliers. It can also hold up to three prescribed
 * children, made on demand: a features node in slot 20, a cloud slice in slot 54 and a vector
 * group in slot 31. The plain getters return the child or null, while the OrAdd getters create it
 * through MakePrescribedChild. ClearResults empties the results and the children, then advances a
 * revision counter that readers compare through RevisionLevel.
 */
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.CADAlignment;
using System.Threading;
using GARSALIA.Data.Framework;
using GARSALIA.Meshing;
using GARSALIA.CAD;
using GARSALIA.Fitting.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CrossSectionCutToy : MetrologyBuildingToy
    {
        /// <summary>Prescribed slot of the features node (featuresNodeId below).</summary>
        public enum Tag { FEATURES = 20 }

        public CrossSectionCutToy()
            : base ()
        {
        }

        public Plane SectionPlane;

        public PlaneToy PlaneToyObject;

        public bool Valid;

        public PlaneModelIntersectBundle PlaneModelIntersectResults;

        public FitResults Results;

        public int OutliersRejected;

        public override string DescriptiveName => Strings.Cross_Section_Cut;

		// Results

		public List<double> SignedMagnitudes
		{
			get
			{
				// GetVectorGroup never creates the group, so a cut without one yields null; an
				// existing but empty group yields an empty list.
				var g = GetVectorGroup ();
				if (g == null)
					return null;

                return g.Vectors.Select( w => w.GetSignedMagnitude()).ToList ();
			}
		}

        /// <summary>
        /// A single pass with strict comparisons keeps the first vector found at each extreme.
        /// Magnitudes -0.2, 0.3, 0.1 give (-0.2, 0.3), and a lone vector is both ends. The result
        /// is null for a missing or empty group.
        /// </summary>
        public (VectorGroupItem min, VectorGroupItem max)? GetMinMaxWhiskers()
        {
            GarsaliaThreadSafeList<VectorGroupItem> vectorGroup = GetVectorGroup ()?.Vectors;

            if ((vectorGroup?.Count ?? 0) < 1)
                return null;

            VectorGroupItem minVector = null;
            VectorGroupItem maxVector = null;

            foreach (VectorGroupItem vector in vectorGroup)
            {
                if (minVector == null)
                    minVector = vector;
                else if (vector.GetSignedMagnitude () < minVector.GetSignedMagnitude())
                    minVector = vector;
                if (maxVector == null)
                    maxVector = vector;
                else if (vector.GetSignedMagnitude () > maxVector.GetSignedMagnitude ())
                    maxVector = vector;
            }
            return (minVector, maxVector);
        }

        public CrossSectionAnalysis GetParentCrossSectionAnalysis()
        {
            // Null when the parent or grandparent is missing, or when the grandparent is not a
            // CrossSectionAnalysis.
            return GetParent()?.GetParent() as CrossSectionAnalysis;
        }

        public void ClearResults()
        {
            Valid = false;
            PlaneModelIntersectResults = null;
            Results = null;
            OutliersRejected = 0;

            // Existing children are only emptied, never created, and the revision is bumped only
            // after they are cleared.
            GetVectorGroup ()?.Clear ();
            GetCloudSlice ()?.Clear ();
            MarkRevision ();
        }

        /// <summary>
        /// Starts at 1. It is read with Interlocked.Read so the 64-bit value is read atomically
        /// even in a 32-bit process, matching the Interlocked increment in MarkRevision.
        /// </summary>
        long _revisionLevel = 1;

        public long RevisionLevel
        {
            get { return System.Threading.Interlocked.Read (ref _revisionLevel); }
        }

        public void MarkRevision()
        {
            Interlocked.Increment (ref _revisionLevel);
        }



        public CloudToy GetCloudSlice()
        {
            return GetPrescribedChildsToy (54) as CloudToy;
        }

        public CloudToy GetCloudSliceOrAdd()
        {
            return GetPrescribedChildsToyOrAdd (54) as CloudToy;
        }

        public VectorGroupToy GetVectorGroup()
        {
            return GetPrescribedChildsToy (31) as VectorGroupToy;
        }

        public VectorGroupToy GetVectorGroupOrAdd()
        {
            return GetPrescribedChildsToyOrAdd (31) as VectorGroupToy;
        }

        public Node GetFeaturesNode()
        {
            return GetPrescribedChildsToy (20) as Node;
        }

        public Node GetFeaturesNodeOrAdd()
        {
            return GetPrescribedChildsToyOrAdd (20) as Node;
        }

        /// <summary>
        /// These ids must match the literals in the getters above and Tag.FEATURES. Each new toy is
        /// wrapped in a Cubby carrying its id, and any other id goes to the base class.
        /// </summary>
        public override Cubby MakePrescribedChild(int id)
        {
            const int featuresNodeId = 20;
            const int sliceCloudId  = 54;
            const int vectorGroupId = 31;

            Cubby child = null;

            if (id == featuresNodeId)
            {
                child = new Cubby (new Node () { Name = Strings.Features }, id);
                AddChild (child, true);
            }
            else if (id == sliceCloudId)
            {
                child = new Cubby (new CloudToy (new CloudDataPoints ()) { Name = Strings.Cloud_Slice, Valid = false }, id);
                AddChild (child, true);
            }
            else if (id == vectorGroupId)
            {
                child = new Cubby (new VectorGroupToy () { Name = Strings.Vector_Group }, id);
                AddChild (child, true);
            }

            if (child == null)
                child = base.MakePrescribedChild (id);

            return child;
        }

        public PhysicalToy GetPhysicalToyIfCurveIsValidForFeatureExtraction(int curveIndex)
        {
            // Null when there are no intersection results, when the index is past the last curve,
            // or when the extracted geometry does not become a line, circle or slot toy.
            var curves = PlaneModelIntersectResults?.Curves;
            if (curves == null || curveIndex >= curves.Count)
                return null;

            var pToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase (curves[curveIndex].ExtractedGeom);

            return pToy is LineToy || pToy is CircleToy || pToy is SlotToy ? pToy : null;
        }
    }
}
