/*
 * A units profile fixed to millimetres and radians, the units the PrizMetrik geometry calls
 * receive.
 */
using GARSALIA.Logging;
using GARSALIA.Core;

namespace GARSALIA.Fitting.Geometry.PrizMetrik
{
    public class PrizMetrikUnitsProfile : UnitsProfile
    {
        public PrizMetrikUnitsProfile()
        {
            LengthUnits = UnitOfLength.UnitType.Millimeter;
            AngleUnits = UnitOfAngle.UnitType.Radian;
        }
    }
}
