/*
 * Two SpawnedChange subclasses: one carries an instrument transform delta in world coordinates
 * with the changed toy, optional blocked toys and a notify flag; the other names only a changed
 * construction toy.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{

    public class SpawnedChangeInstrumentTransform : SpawnedChange
    {
        /// <summary>
        /// Initialized here so the parameterless constructor leaves a non-null transform, and the
        /// other constructor has an instance to Set into.
        /// </summary>
        public NScalingTransform instrumentTransformDeltaInWorld = new NScalingTransform();

        public SpawnedChangeInstrumentTransform() { }

        public SpawnedChangeInstrumentTransform(NScalingTransform instDeltaInWorld, Toy changedToy,
            List<Toy> blockedToys = null, bool notifyOnly = false) : base (changedToy, blockedToys, notifyOnly)
        {
            instrumentTransformDeltaInWorld.Set(instDeltaInWorld);
        }

    }

    public class SpawnedChangeNominalExtracted : SpawnedChange
    {
        public SpawnedChangeNominalExtracted(Toy constructionChanged) : base(constructionChanged, null, false) { }
    }
}
