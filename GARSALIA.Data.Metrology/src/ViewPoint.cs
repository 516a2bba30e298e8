/*
 * Serializable building toy that adds only a parameterless constructor.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ViewPoint : MetrologyBuildingToy
    {
        public ViewPoint() : base() { }
    }
}
