/*
 * Returns an existing GDT bucket or creates one on demand, and lists the check types valid for the
 * holder.
 */
using System.Collections.Generic;
using GARSALIA.Data.Metrology.Constructions;

namespace GARSALIA.Data.Metrology
{
    public interface IGDTBucket
    {
        GeometryConstructionGDTBucket GetGDTBucket();
        GeometryConstructionGDTBucket GetGDTBucketOrAdd();
        List<System.Type> GetValidCheckTypesForGDTBucketHolder();
    }
}
