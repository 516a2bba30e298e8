/*
 * An options toy that adds no members of its own to MetrologyBuildingToy.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ReportItemOptionsToy : MetrologyBuildingToy
    {
        public ReportItemOptionsToy()
        {
        }
    }
}
