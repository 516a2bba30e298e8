/*
 * Groups GD&T check toys held under cubby children and runs them as one computable unit. GetChecks
 * unwraps each child cubby's toy and keeps the distinct GeometryConstructionGDTCheck instances.
 * ComputeChecks and GetCriteriaResults both work from that list. The dirty and validity flags are
 * plain storage that callers set.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
    [System.Serializable]
    public class GeometryConstructionGDTBucket : MetrologyBuildingToy, IComputable, IDirtManagement
    {
        private bool dirty = false;
        private bool computationValid = false;
        private string reasonComputationIsInvalid = null;

        public override bool BlockChangePropagation {
            get { return true; }
        }

        /// <summary>
        /// When transformOnly is true, checks whose RecomputeNeededWhenDataTransforms is false are
        /// skipped; with false every check is recomputed. Each check's return value is ignored.
        /// </summary>
        public void ComputeChecks(bool transformOnly = false)
        {
            foreach (var geometryConstructionGdtCheck in GetChecks())
            {
                if (transformOnly && !geometryConstructionGdtCheck.RecomputeNeededWhenDataTransforms)
                    continue;

                geometryConstructionGdtCheck.ComputeCheck();
            }
        }

        public List<GeometryConstructionGDTCheck> GetChecks()
        {
            // Children that are not cubbies, or whose toy is not a check, are dropped; Distinct
            // removes a check reached through more than one cubby.
            return base.Children.OfType<Cubby>().Select(c => c.GetToy()).OfType<GeometryConstructionGDTCheck>().Distinct().ToList();
        }

        public List<CriteriaGDT> GetCriteriaResults()
        {
            var checks = GetChecks();
            if (checks == null)
                return null;
            // Checks that return null criteria are left out, so this list can be shorter than the
            // list from GetChecks.
            return checks.Select(geometryConstructionGdtCheck => geometryConstructionGdtCheck.GetCriteriaResults()).Where(res => res != null).ToList();
        }

        public bool Dirty { get { return dirty; } set { dirty = value; } }
        public bool ComputationValid { get { return computationValid; } set { computationValid = value; } }
        public string ReasonComputationIsInvalid { get { return reasonComputationIsInvalid; } set { reasonComputationIsInvalid = value; } }

        public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            ComputeChecks(false);

            // Validity is set to true even if individual checks reported failure.
            ComputationValid = true;
            return true;
        }

        public List<int> GetPrescribedInputs()
        {
            return null;
        }
        public List<int> GetPrescribedOutputs()
        {
            return null;
        }

    }
}
