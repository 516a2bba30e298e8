/*
 * Two BuildingChangeNotification subclasses that hold only public fields, each starting null,
 * which name the objects a change involved.
 */
using System.Numerics;

using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    public class MetrologyBuildingTargetObservationReplaced : BuildingChangeNotification
    {
        public TargetToy target = null;

        /// <summary>
        /// Nothing here fills the old and new observations, so readers should check them for null.
        /// </summary>
        public Observation oldObservation = null;

        public Observation newObservation = null;
    }

    public class MetrologyBuildingGeometryConstructionNominalAutoExtracted : BuildingChangeNotification
    {
        public GeometryConstruction construction = null;
    }
}
