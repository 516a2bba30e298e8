/*
 * Groups a set of geometry constructions as a pattern and evaluates GD&T checks on them. The
 * features bucket (id 20) is the toy's only prescribed input and is created by
 * MakeRequiredChildren. The GDT bucket is made on demand and holds the checks that Compute runs.
 * GetCriteriaSetInFrame later collects that bucket's criteria results, applies the nominal
 * overrides and returns them as a CriteriaSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PatternToy : MetrologyBuildingToy, IComputable, IDirtManagement, ITolerancedCriteriaSet, IGDTBucket
    {
        public InputBucket GetFeaturesBucket()
        {
            return GetPrescribedChildsToy(20) as InputBucket;
        }

        public InputBucket GetFeaturesBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(20) as InputBucket;
        }

        public GeometryConstructionGDTBucket GetGDTBucket()
        {
            return GetPrescribedChildsToy((int)PrescribedChild.GdtBucket) as GeometryConstructionGDTBucket;
        }

        public GeometryConstructionGDTBucket GetGDTBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd((int)PrescribedChild.GdtBucket) as GeometryConstructionGDTBucket;
        }

        /// <summary>
        /// Lists the four check types the GDT bucket may hold for a pattern.
        /// </summary>
        public List<Type> GetValidCheckTypesForGDTBucketHolder()
        {
            return new List<Type> {
                typeof(GDTCheckTruePositionToy), typeof(GDTCheckDiameterToy), typeof(GDTCheckRadiusToy), typeof(GDTCheckCompositeTruePositionToy)
            };
        }


        /// <summary>
        /// Null when the features bucket is absent, which differs from an empty list for a bucket
        /// with no features. Only Cubby children whose toy is a GeometryConstruction count, and a
        /// construction linked twice appears once.
        /// </summary>
        public List<GeometryConstruction> GetPatternFeatures()
        {
            var fb = GetFeaturesBucket();
            if (fb == null)
                return null;

            return fb.Children.OfType<Cubby>().Select(c => c.GetToy()).OfType<GeometryConstruction>().Distinct().ToList();
        }

        //this is only here because we need to call ourselves from derived classes
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby retval = null;
            // Both ids of this class are tried before falling back to the MetrologyBuildingToy
            // ids.
            if (id == (int)PrescribedChild.GdtBucket)
            {
                retval = new Cubby(new GeometryConstructionGDTBucket { Name = Strings.GDT_Checks }, id);
                AddChild(retval);
            }
            else if (id == 20)
            {
                retval = new Cubby(new InputBucket { Name = Strings.Features }, id);
                AddChild(retval);
            }

            if (retval == null)
                retval = base.MakePrescribedChild(id);

            return retval;
        }

        public override void MakeRequiredChildren()
        {
            GetFeaturesBucketOrAdd();
        }



        #region IComputable Interface and Implementaion

        bool dirty;
        bool computationValid;
        string reasonComputationIsInvalid;

        public bool Dirty
        {
            get { return dirty; }
            set { dirty = value; }
        }
        public bool ComputationValid
        {
            get
            {
                return computationValid;
            }

            set
            {
                computationValid = value;
            }
        }
        public string ReasonComputationIsInvalid
        {
            get { return reasonComputationIsInvalid; }
            set { reasonComputationIsInvalid = value; }
        }

        /// <summary>
        /// Runs the GDT bucket's checks when the bucket exists, then marks the computation valid
        /// and returns true in every case.
        /// </summary>
        public bool Compute(List<SpawnedChange> spawnedChanges, System.Threading.CancellationTokenSource cancelToken = null)
        {
            GetGDTBucket()?.ComputeChecks();

            return ComputationValid = true;
        }

        /// <summary>
        /// Names the features bucket as the only prescribed input.
        /// </summary>
        public List<int> GetPrescribedInputs()
        {
            return new List<int> { 20 };
        }
        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<int> GetPrescribedOutputs()
        {
            return null;
        }
        /// <summary>
        /// These explicit interface members forward to the Toy implementations, so IComputable
        /// callers reach the same slots as direct callers.
        /// </summary>
        Toy IComputable.GetPrescribedChildsToy(int id)
        {
            return base.GetPrescribedChildsToy(id);
        }
        Cubby IComputable.GetPrescribedChild(int id)
        {
            return base.GetPrescribedChild(id);
        }
        List<Cubby> IComputable.GetChildCubbies()
        {
            return base.GetChildCubbies();
        }

        #endregion IComputable Interface and Implementaion

        private NominalOverrideSet criteriaNominalOverrides = new NominalOverrideSet();

        /// <summary>
        /// Reports no tolerances, and any assigned value is dropped.
        /// </summary>
        public ToleranceSet CriteriaTolerances { get => null; set { } }
        public NominalOverrideSet CriteriaNominalOverrides
        {
            // ??= replaces a null backing field with a fresh set on read, so the getter never
            // returns null, even after null is assigned.
            get => criteriaNominalOverrides ??= new NominalOverrideSet();
            set => criteriaNominalOverrides = value;
        }

        /// <summary>
        /// Null when there is no GDT bucket or it has no criteria results; otherwise a new set
        /// holding those results with CriteriaNominalOverrides applied.
        /// </summary>
        public CriteriaSet GetCriteriaSetInFrame(NTransform frameOfRef)
        {
            var crits = GetGDTBucket()?.GetCriteriaResults();
            if (crits?.Count > 0)
            {
                var cs = new CriteriaSet();
                cs.Items.AddRange(crits);
                cs.ApplyNominalOverrides(CriteriaNominalOverrides);
                return cs;
            }
            return null;
        }

        public ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            return null;
        }
    }
}
