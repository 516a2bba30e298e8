/*
 * Marks vector criteria as coordinates, adding no data; copying relies on CriteriaNVector's copy
 * constructor.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CriteriaCoordinate : CriteriaNVector
    {
        public CriteriaCoordinate()
        {
        }

        public CriteriaCoordinate(CriteriaCoordinate source) : base(source)
        {
        }
    }
}
