// Stand-in for the native C++ types of the ZalviRio / Reshaper kernel. The .NET wrapper (ZalviRio)
// only holds pointers to them and hands them back to kernel calls, so they are opaque here.
namespace ZalviRio
{
    public struct Progress { }
}

namespace ZalviRio.Cloud
{
    public struct GCloud
    {
        public struct Iterator { }
    }
}

namespace ZalviRio.Mesh
{
    public struct GPolyhedron { }
}

namespace ZalviRio.PolyLine
{
    public struct GMultiLine { }
}

namespace ZalviRio.General
{
    public struct GComp { }

    public struct Thermometer { }
}

namespace ZalviRio.Feature
{
    public struct GFeature { }

    public struct FCircle { }

    public struct FCone { }

    public struct FCylinder { }

    public struct FLine { }

    public struct FRegularPolygon { }

    public struct FRoundSlot { }

    public struct FSphere { }

    public struct FSquareSlot { }

    public struct FSurfacePoint { }

    public struct MFeature { }

    public struct MF_Circle { }

    public struct MF_Cone { }

    public struct MF_Cylinder { }

    public struct MF_ExtendedSurfacePoint { }

    public struct MF_RegularPolygon { }

    public struct MF_RoundSlot { }

    public struct MF_Sphere { }

    public struct MF_SquareSlot { }

    public struct MF_SurfacePoint { }
}

namespace ZalviRio.Feature.VWMM
{
    public struct InputParameter { }
}

namespace ZalviRio.Scanner
{
    public struct IGridTable { }

    public struct GridOptions { }

    public struct SensorData { }

    public struct StripeData { }

    public struct StripeFilter { }
}

namespace ZalviRio.Math
{
    public struct Matrix3x3 { }

    public struct Matrix3x4 { }
}

namespace ZalviRio.Security
{
    public struct License
    {
        public struct LimitDate
        {
            public int Value;
        }
    }
}

namespace rsh.Collection
{
    public struct FloatSpan
    {
        public struct Storage { }
    }

    public struct PointSpan
    {
        public struct Storage { }
    }

    public struct PointView
    {
        public struct Storage { }
    }
}

namespace rsh.Collection.details
{
    public struct Extent { }

    public struct ExtentHolder { }
}

namespace CrtImplementationDetails
{
    public struct LanguageSupport { }

    /// <summary>Names this module (the C++ module token resolution uses it).</summary>
    internal sealed class ThisModule { }
}

public struct GCHandleSlot { }

public struct type_info { }

namespace ZalviRio.Feature.VWMM
{
    public struct OutputInformation { }
}
