// The handles' native destruction (lost from the decompiled wrapper): destroys the owned native
// object and clears the pointer, so a second call (finalizer after Dispose) does nothing.

public sealed partial class CFSurfacePoint
{
    /// <summary>
    /// Hands the handle's pointer to Module1.DestroyObject, then nulls it so the handle no longer
    /// refers to the destroyed object.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        // Clearing the field comes after the destroy call, because the call needs the pointer
        // value.
        nativePointer = null;
    }
}

public sealed partial class CircleHandle
{
    /// <summary>
    /// Same pattern as every handle here; MFCircle holds this handle, while MMF_Circle holds
    /// MFCircleHandle.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class ConeHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class CylinderHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class CylinderHandle2
{
    /// <summary>
    /// Holds the native object of MMF_Cylinder, where CylinderHandle holds that of MFCylinder.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class ExtendedSurfacePointHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class FConeHandle
{
    /// <summary>
    /// Holds MFCone's object; MMF_Cone uses ConeHandle instead.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class CloudHandle
{
    /// <summary>
    /// The object freed here may hold points that the MGCloud copy constructor appended.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class GridTableHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class LineHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class MFCircleHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class NativeMultiLineHandle
{
    /// <summary>
    /// Named ReleaseNative rather than DestroyNative, but it does the same work through
    /// Module1.DestroyObject.
    /// </summary>
    private unsafe void ReleaseNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class NativePolyhedronHandle
{
    /// <summary>
    /// Also ReleaseNative: it frees the polyhedron that MGPolyhedron wraps.
    /// </summary>
    private unsafe void ReleaseNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class RegularPolygonHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class RegularPolygonHandle2
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class RoundSlotHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class RoundSlotHandle2
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class SensorDataHandle
{
    /// <summary>
    /// For MStripeData's base part the handle is built with NoInit, so the pointer it hands over
    /// here comes from that constructor.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class SphereHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class SphereHandle2
{
    /// <summary>
    /// Holds MMF_Sphere's object; SphereHandle is the one MFSphere uses.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class SquareSlotHandle
{
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}

public sealed partial class StripeDataHandle
{
    /// <summary>
    /// Frees the pointer the StripeDataHandle holds, which for a parameterless MStripeData is the
    /// 256-byte block from Module1.AllocateBlock.
    /// </summary>
    private unsafe void DestroyNative()
    {
        Module1.DestroyObject(nativePointer);
        nativePointer = null;
    }
}
