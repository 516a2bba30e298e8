/*
 * Wraps a point vector, plus a unit vector subtype, as script objects. IN_NVector keeps its point
 * in a private property, filled from coordinates, from an NVector, or from another wrapped object
 * through SetFromObject. C# code reads the point back through GetNVector. IN_UnitVector adds a
 * separate UnitVector property that only its own constructors set.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using System;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "UnitVector")]
    public class IN_UnitVector : IN_NVector
    {
        public IN_UnitVector()
        {
        }
        public IN_UnitVector(NVector vector) : this(vector.x, vector.y, vector.z)
        { }

        public IN_UnitVector(double x, double y, double z)
        {
            UnitVector = new NUnitVector(x, y, z);
        }

        public NUnitVector UnitVector { get; set; }
    }

    [ExposeToScripting(Description = "NVector Data Object.")]
    public class IN_NVector : ScriptableObject
    {
        public IN_NVector()
        {
        }

        public IN_NVector(NVector vector) : this(vector.x, vector.y, vector.z)
        { }

        public IN_NVector(double x, double y, double z)
        {
            Point = new NVector(x, y, z);
        }

        public IN_NVector(IN_Data obj)
        {
            SetFromObject(obj);
        }

        [ScriptableMethod("Intializes this instance from data from another.")]
        public void SetFromObject(IN_Data item)
        {
            // A null item, or an object that matches neither case, leaves Point unchanged.
            // IPointReducible is tested first, so a PointToy that also implements it takes its
            // point from GetReduciblePoint.
            switch (item?.Object)
            {
                case IToyViewModel toyViewModel when toyViewModel.GetToy() is IPointReducible pointReducible:
                    Point = pointReducible.GetReduciblePoint();
                    break;
                case IToyViewModel toyViewModel when toyViewModel.GetToy() is PointToy point:
                    Point = point.GetNVector();
                    break;
            }
        }

        public NVector GetNVector()
        {
            return Point;
        }
        private NVector Point { get; set; }
    }
}
