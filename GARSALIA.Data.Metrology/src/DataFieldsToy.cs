/*
 * Serializable metrology building toy that adds no members beyond its base.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
namespace GARSALIA.Data.Metrology
{
        [Serializable]
    public class DataFieldsToy : MetrologyBuildingToy
    {
        public DataFieldsToy()
        {
        }
    }
}
