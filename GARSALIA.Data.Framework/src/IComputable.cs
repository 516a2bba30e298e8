/*
 * Defines an object that can be computed: an inherited Dirty flag, a validity flag with its
 * reason, and id-based access to prescribed inputs, outputs, children and child cubbies.
 */
using System.Collections.Generic;
using System.Threading;

namespace GARSALIA.Data.Framework
{
    public interface IComputable : IDirtManagement
    {
        bool ComputationValid { get; set; }
        string ReasonComputationIsInvalid { get; set; }

        bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null);
        List<int> GetPrescribedInputs();
        List<int> GetPrescribedOutputs();
        Toy GetPrescribedChildsToy(int id);
        Cubby GetPrescribedChild(int id);
        List<Cubby> GetChildCubbies();
    }
}
