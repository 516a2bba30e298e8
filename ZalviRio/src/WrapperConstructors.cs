// Constructors of the wrapper classes (lost from the decompiled wrapper): a wrapper either makes
// its own native object through its handle, or wraps a native pointer it is given (and owns it).
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.PolyLine;
using ZalviRio.Scanner;

namespace ZalviRio.Mesh
{
    public partial class MGPolyhedron
    {
        /// <summary>
        /// The handle's parameterless constructor creates the native object; the wrapper only keeps
        /// the handle in its m_ field.
        /// </summary>
        public MGPolyhedron()
        {
            m_GPolyhedron = new global::NativePolyhedronHandle();
        }

        /// <summary>
        /// The pointer goes to the handle, whose ReleaseNative later passes it to
        /// Module1.DestroyObject.
        /// </summary>
        public unsafe MGPolyhedron(GPolyhedron* pNative)
        {
            m_GPolyhedron = new global::NativePolyhedronHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFCircle
    {
        public MFCircle()
        {
            // MFCircle uses CircleHandle, not MFCircleHandle; that one belongs to MMF_Circle, so
            // check the pairing when changing either.
            m_FCircle = new global::CircleHandle();
        }

        public unsafe MFCircle(FCircle* pNative)
        {
            m_FCircle = new global::CircleHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFCylinder
    {
        public MFCylinder()
        {
            m_FCylinder = new global::CylinderHandle();
        }

        public unsafe MFCylinder(FCylinder* pNative)
        {
            // The F-prefixed wrapper takes CylinderHandle; MMF_Cylinder below takes
            // CylinderHandle2 for its MF_Cylinder.
            m_FCylinder = new global::CylinderHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFRoundSlot
    {
        public MFRoundSlot()
        {
            m_FRoundSlot = new global::RoundSlotHandle();
        }

        public unsafe MFRoundSlot(FRoundSlot* pNative)
        {
            m_FRoundSlot = new global::RoundSlotHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MMF_RoundSlot
    {
        public MMF_RoundSlot()
        {
            // The MMF_ variant pairs with RoundSlotHandle2, while MFRoundSlot uses
            // RoundSlotHandle.
            m_MF_RoundSlot = new global::RoundSlotHandle2();
        }

        public unsafe MMF_RoundSlot(MF_RoundSlot* pNative)
        {
            m_MF_RoundSlot = new global::RoundSlotHandle2(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MMF_Circle
    {
        public MMF_Circle()
        {
            // MFCircleHandle wraps the MF_Circle kind, despite its name.
            m_MF_Circle = new global::MFCircleHandle();
        }

        public unsafe MMF_Circle(MF_Circle* pNative)
        {
            m_MF_Circle = new global::MFCircleHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MMF_ExtendedSurfacePoint
    {
        public MMF_ExtendedSurfacePoint()
        {
            m_MF_ExtendedSurfacePoint = new global::ExtendedSurfacePointHandle();
        }

        public unsafe MMF_ExtendedSurfacePoint(MF_ExtendedSurfacePoint* pNative)
        {
            m_MF_ExtendedSurfacePoint = new global::ExtendedSurfacePointHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature.VWMM
{
    public partial class MInputParameter
    {
        public MInputParameter()
        {
            // Same two-constructor pattern for the VWMM input parameter, through
            // InputParameterHandle.
            m_InputParameter = new global::InputParameterHandle();
        }

        public unsafe MInputParameter(InputParameter* pNative)
        {
            m_InputParameter = new global::InputParameterHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFLine
    {
        public MFLine()
        {
            m_FLine = new global::LineHandle();
        }

        public unsafe MFLine(FLine* pNative)
        {
            m_FLine = new global::LineHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MMF_SurfacePoint
    {
        public MMF_SurfacePoint()
        {
            // SurfacePointHandle serves MMF_SurfacePoint; MFSurfacePoint uses the CFSurfacePoint
            // class instead.
            m_MF_SurfacePoint = new global::SurfacePointHandle();
        }

        public unsafe MMF_SurfacePoint(MF_SurfacePoint* pNative)
        {
            m_MF_SurfacePoint = new global::SurfacePointHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFSphere
    {
        public MFSphere()
        {
            m_FSphere = new global::SphereHandle();
        }

        public unsafe MFSphere(FSphere* pNative)
        {
            m_FSphere = new global::SphereHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MMF_Cylinder
    {
        public MMF_Cylinder()
        {
            // CylinderHandle2 is the handle whose DestroyNative frees an MF_Cylinder.
            m_MF_Cylinder = new global::CylinderHandle2();
        }

        public unsafe MMF_Cylinder(MF_Cylinder* pNative)
        {
            m_MF_Cylinder = new global::CylinderHandle2(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MMF_Cone
    {
        public MMF_Cone()
        {
            // MMF_Cone takes ConeHandle, while MFCone below takes FConeHandle; the names are
            // crossed compared with the circle pair.
            m_MF_Cone = new global::ConeHandle();
        }

        public unsafe MMF_Cone(MF_Cone* pNative)
        {
            m_MF_Cone = new global::ConeHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFCone
    {
        public MFCone()
        {
            m_FCone = new global::FConeHandle();
        }

        public unsafe MFCone(FCone* pNative)
        {
            m_FCone = new global::FConeHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MMF_RegularPolygon
    {
        public MMF_RegularPolygon()
        {
            // RegularPolygonHandle2 goes with the MMF_ polygon and RegularPolygonHandle with the F
            // one.
            m_MF_RegularPolygon = new global::RegularPolygonHandle2();
        }

        public unsafe MMF_RegularPolygon(MF_RegularPolygon* pNative)
        {
            m_MF_RegularPolygon = new global::RegularPolygonHandle2(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFRegularPolygon
    {
        public MFRegularPolygon()
        {
            m_FRegularPolygon = new global::RegularPolygonHandle();
        }

        public unsafe MFRegularPolygon(FRegularPolygon* pNative)
        {
            m_FRegularPolygon = new global::RegularPolygonHandle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFSquareSlot
    {
        public MFSquareSlot()
        {
            m_FSquareSlot = new global::SquareSlotHandle();
        }

        public unsafe MFSquareSlot(FSquareSlot* pNative)
        {
            m_FSquareSlot = new global::SquareSlotHandle(pNative);
        }
    }
}

namespace ZalviRio.Scanner
{
    public partial class MSensorData
    {
        public MSensorData()
        {
            m_SensorData = new global::SensorDataHandle();
        }

        public unsafe MSensorData(SensorData* pNative)
        {
            m_SensorData = new global::SensorDataHandle(pNative);
        }

        /// <summary>For a derived wrapper that holds its own native object.</summary>
        protected MSensorData(NoInit noInit)
        {
            // The handle is made with NoInit, so the base part owns no native object; MStripeData
            // reaches this constructor through base(new NoInit()), and its StripeDataHandle then
            // owns the only object.
            m_SensorData = new global::SensorDataHandle(noInit);
        }
    }
}

namespace ZalviRio.Scanner
{
    public partial class MIGridTable
    {
        /// <summary>
        /// There is no parameterless constructor, so an MIGridTable only ever wraps an existing
        /// native grid table.
        /// </summary>
        public unsafe MIGridTable(IGridTable* pNative)
        {
            m_IGridTable = new global::GridTableHandle(pNative);
        }
    }
}

namespace ZalviRio.Scanner
{
    public partial class MGridOptions
    {
        public MGridOptions()
        {
            // GridOptionsHandle creates the options object itself, as the feature handles do.
            m_GridOptions = new global::GridOptionsHandle();
        }

        public unsafe MGridOptions(GridOptions* pNative)
        {
            m_GridOptions = new global::GridOptionsHandle(pNative);
        }
    }
}

namespace ZalviRio.Scanner
{
    public partial class MStripeData
    {
        /// <summary>Makes a new native object (256 bytes) owned by this wrapper.</summary>
        public unsafe MStripeData() : base(new NoInit())
        {
            // The block is cast to StripeData* and handed to the handle as its owned pointer; the
            // base(new NoInit()) call keeps MSensorData from making a second object.
            m_StripeData = new global::StripeDataHandle((StripeData*)Module1.AllocateBlock(256uL));
        }

        public unsafe MStripeData(StripeData* pNative) : base(new NoInit())
        {
            // The given pointer goes to StripeDataHandle alone; the base part is still built with
            // NoInit.
            m_StripeData = new global::StripeDataHandle(pNative);
        }
    }
}

namespace ZalviRio.Cloud
{
    public partial class MGCloud
    {
        public MGCloud()
        {
            m_GCloud = new global::CloudHandle();
        }

        public unsafe MGCloud(GCloud* pNative)
        {
            m_GCloud = new global::CloudHandle(pNative);
        }

        /// <summary>A new cloud holding a copy of iCloudToCopy's points.</summary>
        public unsafe MGCloud(IMGCloud iCloudToCopy)
            : this()
        {
            // this() has already made an empty cloud, so getGCloud() is the target and the
            // source's pointer comes from its get(); a null iCloudToCopy throws
            // NullReferenceException at that call.
            Module1.CloudAppend(getGCloud(), (GCloud*)iCloudToCopy.get());
        }
    }
}

namespace ZalviRio.PolyLine
{
    public partial class MGMultiLine
    {
        public MGMultiLine()
        {
            m_GMultiLine = new global::NativeMultiLineHandle();
        }

        public unsafe MGMultiLine(GMultiLine* pNative)
        {
            m_GMultiLine = new global::NativeMultiLineHandle(pNative);
        }
    }
}

namespace ZalviRio.Math
{
    public partial class MMatrix3x3
    {
        /// <summary>Makes a new native object (72 bytes) owned by this wrapper.</summary>
        public unsafe MMatrix3x3()
        {
            // Unlike MMatrix3x4 below, this wrapper allocates the block itself rather than leaving
            // it to the handle's parameterless constructor.
            m_Matrix3x3 = new global::NativeMatrix3x3Handle((Matrix3x3*)Module1.AllocateBlock(72uL));
        }

        public unsafe MMatrix3x3(Matrix3x3* pNative)
        {
            m_Matrix3x3 = new global::NativeMatrix3x3Handle(pNative);
        }
    }
}

namespace ZalviRio.Math
{
    public partial class MMatrix3x4
    {
        public MMatrix3x4()
        {
            // The handle's parameterless constructor makes the 3x4 matrix, the same pattern as the
            // feature wrappers.
            m_Matrix3x4 = new global::NativeMatrix3x4Handle();
        }

        public unsafe MMatrix3x4(Matrix3x4* pNative)
        {
            m_Matrix3x4 = new global::NativeMatrix3x4Handle(pNative);
        }
    }
}

namespace ZalviRio.Feature
{
    public partial class MFSurfacePoint
    {
        public MFSurfacePoint()
        {
            // MFSurfacePoint uses CFSurfacePoint as its handle, the one class here without a
            // Handle suffix.
            m_FSurfacePoint = new global::CFSurfacePoint();
        }

        public unsafe MFSurfacePoint(FSurfacePoint* pNative)
        {
            m_FSurfacePoint = new global::CFSurfacePoint(pNative);
        }
    }
}

namespace ZalviRio.Cloud
{
    public partial class MGCloudIterator
    {
        /// <summary>
        /// An iterator on iCloud placed on point iPointIndex; iScanDirection asks it to walk the
        /// points along the scanning direction.
        /// </summary>
        public unsafe MGCloudIterator(IMGCloud iCloud, global::ZalviRio.MULongIndex iPointIndex, bool iScanDirection = false)
        {
            // 136 bytes, the size the handle frees the iterator with.
            GCloud.Iterator* iterator = (GCloud.Iterator*)Module1.AllocateBlock(136uL);
            // The iterator is filled in place inside the block before any handle owns it; the
            // MULongIndex converts to ulong through its implicit operator, and iScanDirection is
            // passed on unchanged.
            Module1.InitCloudIterator(iterator, (GCloud*)iCloud.get(), (ulong)iPointIndex, iScanDirection);
            // From here the handle owns the block; if initialisation throws, no handle exists to
            // free the block.
            m_NativeIterator = new global::NativeIteratorHandle(iterator);
        }
    }
}
