/*
 * Orientation conventions; each member carries a Description attribute holding its display text,
 * which can be read through reflection.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math
{
    public enum OrientationConvention
    {
        [Description("Fixed XYZ")] FixedXyz,
        [Description("Fixed ZYX")] FixedZyx,
        [Description("Euer XYZ")] EulerXyz,
        [Description("Euer ZYX")] EulerZyx,
        [Description("Euer ZYZ")] EulerZyz,
        [Description("Euer ZXZ")] EulerZxz,
        [Description("Quaternion")] Quaternion,
        [Description("Axis Angle")] AxisAngle
    }
}
