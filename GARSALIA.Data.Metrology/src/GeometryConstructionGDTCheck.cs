/*
 * Base type for a single GD&T check whose owner sits two levels above it in the tree. It manages
 * four prescribed child nodes, for primary, secondary and tertiary datums and for direction
 * features. MakePrescribedChild creates them, and they are reached through the Get…/Get…OrAdd
 * pairs. Compute logs and delegates to the virtual ComputeCheck, whose base form only marks the
 * check invalid, so subclasses supply the real evaluation and GetCriteriaResults. The owning
 * bucket reads RecomputeNeededWhenDataTransforms to pick which checks to rerun on a transform-only
 * pass.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
    [System.Serializable]
    public class GeometryConstructionGDTCheck : MetrologyBuildingToy, IComputable, IDirtManagement
    {
        private bool _dirty = false;
        private bool _computationValid = false;
        private string reasonComputationIsInvalid = null;

        /// <summary>
        /// One logger shared by every check instance and subclass.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GeometryConstructionGDTCheck");

        /// <summary>
        /// The base implementation never succeeds: it clears ComputationValid and returns false, so
        /// a subclass that does not override it is always reported invalid.
        /// </summary>
        public virtual bool ComputeCheck()
        {
            ComputationValid = false;
            return ComputationValid;
        }

        public List<GeometryConstruction> GetGeometryConstructionsForCheck()
        {
            // Looks two levels up the tree; a null at either level ends in a null result.
            var p = this.GetParent()?.GetParent();
            if (p == null)
                return null;
            var toyAsGeometryConstruction = p as GeometryConstruction;
            // A GeometryConstruction owner is returned wrapped by YieldList, a PatternToy owner
            // yields its pattern features, and any other owner gives null.
            if (toyAsGeometryConstruction != null)
                return toyAsGeometryConstruction.YieldList();
            var toyAsPattern = p as PatternToy;
            return toyAsPattern?.GetPatternFeatures();
        }
        public Node GetDatumBucketPrimary()
        {
            // The plain getters only look the slot up, while the OrAdd forms go through
            // GetPrescribedChildsToyOrAdd; a toy that is not a Node comes back as null from the as
            // cast.
            return GetPrescribedChildsToy((int)PrescribedChild.PrimaryDatums) as Node;
        }
        public Node GetDatumBucketPrimaryOrAdd()
        {
            return GetPrescribedChildsToyOrAdd((int)PrescribedChild.PrimaryDatums) as Node;
        }
        public Node GetDatumBucketSecondary()
        {
            return GetPrescribedChildsToy((int)PrescribedChild.SecondaryDatums) as Node;
        }
        public Node GetDatumBucketSecondaryOrAdd()
        {
            return GetPrescribedChildsToyOrAdd((int)PrescribedChild.SecondaryDatums) as Node;
        }
        public Node GetDatumBucketTertiary()
        {
            return GetPrescribedChildsToy((int)PrescribedChild.TertiaryDatums) as Node;
        }
        public Node GetDatumBucketTertiaryOrAdd()
        {
            return GetPrescribedChildsToyOrAdd((int)PrescribedChild.TertiaryDatums) as Node;
        }
        public Node GetDirectionFeaturesBucket()
        {
            return GetPrescribedChildsToy((int)PrescribedChild.DirectionFeatures) as Node;
        }
        public Node GetDirectionFeaturesBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd((int)PrescribedChild.DirectionFeatures) as Node;
        }
        public override Cubby MakePrescribedChild(int id)
        {
            var pcid = (PrescribedChild)id;
            Cubby clb = null;
            // Each known id gets a Node named from the localized Strings table, wrapped in a Cubby
            // tagged with the same id and added as a child; unknown ids fall through to the base
            // class.
            if (pcid == PrescribedChild.PrimaryDatums) { clb = new Cubby(new Node { Name = Strings.Primary_Datums }, id); AddChild(clb, true); }
            else if (pcid == PrescribedChild.SecondaryDatums) { clb = new Cubby(new Node { Name = Strings.Secondary_Datums }, id); AddChild(clb, true); }
            else if (pcid == PrescribedChild.TertiaryDatums) { clb = new Cubby(new Node { Name = Strings.Tertiary_Datums }, id); AddChild(clb, true); }
            else if (pcid == PrescribedChild.DirectionFeatures) { clb = new Cubby(new Node { Name = Strings.Direction_Features }, id); AddChild(clb, true); }
            if (clb == null) clb = base.MakePrescribedChild(id);
            return clb;
        }
        public bool Dirty { get { return _dirty; } set { _dirty = value; } }
        public bool ComputationValid { get { return _computationValid; } set { _computationValid = value; } }
        public string ReasonComputationIsInvalid { get { return reasonComputationIsInvalid; } set { reasonComputationIsInvalid = value; } }



        public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            // Logged at warning level on every computation.
            logger.Warn("* * * Computing check: " + Name);
            return ComputeCheck();
        }

        public List<int> GetPrescribedInputs()
        {
            // Only the three datum slots count as inputs; the direction features slot is not
            // listed.
            return new List<int>
            {
                (int)PrescribedChild.PrimaryDatums,
                (int)PrescribedChild.SecondaryDatums,
                (int)PrescribedChild.TertiaryDatums
            };
        }
        public List<int> GetPrescribedOutputs()
        {
            return null;
        }

        public virtual CriteriaGDT GetCriteriaResults()
        {
            return null;
        }

        /// <summary>
        /// Defaults to true; a subclass returning false is skipped by the bucket's
        /// ComputeChecks(true).
        /// </summary>
        public virtual bool RecomputeNeededWhenDataTransforms
        {
            get { return true; }
        }
    }
}
