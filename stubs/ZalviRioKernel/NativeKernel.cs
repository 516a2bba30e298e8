// Stand-in for the native half of the ZalviRio mixed-mode assembly: the Reshaper point-cloud/mesh
// kernel and the C++ runtime pieces its C++/CLI wrapper calls as Module1.<entry>. The native code is
// not in the repo (and is Windows-only), so these entries are compiled into the ZalviRio assembly in
// its place, as the native half was. Only entries the wrapper calls are here.
// What it does: native objects get zeroed unmanaged memory (allocated, handed back, freed); the
// data the wrapper puts in and reads back is kept (cloud points and iterators, stripe points and
// sensor pose, matrix values; parts an object hands out such as nominal/result features); the
// module lock of the CRT start-up works. It computes nothing: fits, extraction, meshing, comparison,
// alignment and filtering do not run; they report KernelRefused (or false/null/empty). There is no
// licence: activation reports "no licence found", as the kernel does when none is installed.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    private static readonly object kernelLock = new object();
    private static readonly Dictionary<(IntPtr, string), IntPtr> parts = new Dictionary<(IntPtr, string), IntPtr>();
    private static readonly HashSet<IntPtr> liveBlocks = new HashSet<IntPtr>();

    /// <summary>Zeroed unmanaged block, as the kernel's allocator hands out.</summary>
    private static void* Alloc(ulong size)
    {
        IntPtr block = Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 1ul));
        lock (kernelLock)
        {
            liveBlocks.Add(block);
        }
        for (ulong i = 0; i < Math.Max(size, 1ul); i++)
        {
            ((byte*)block)[i] = 0;
        }
        return (void*)block;
    }

    /// <summary>A sub-object owned by the native object owner (kept for the owner's life).</summary>
    private static void* Part(void* owner, string name)
    {
        if (owner == null)
        {
            return null;
        }
        lock (kernelLock)
        {
            if (!parts.TryGetValue(((IntPtr)owner, name), out IntPtr part))
            {
                part = (IntPtr)Alloc(256);
                liveBlocks.Remove(part);
                parts[((IntPtr)owner, name)] = part;
            }
            return (void*)part;
        }
    }

    private static void Free(void* block)
    {
        if (block == null)
        {
            return;
        }
        lock (kernelLock)
        {
            // A block freed twice (or never handed out here) is left alone.
            if (!liveBlocks.Remove((IntPtr)block))
            {
                return;
            }
            DropState((IntPtr)block);
            List<(IntPtr, string)> owned = new List<(IntPtr, string)>();
            foreach (KeyValuePair<(IntPtr, string), IntPtr> kv in parts)
            {
                if (kv.Key.Item1 == (IntPtr)block)
                {
                    owned.Add(kv.Key);
                }
            }
            foreach ((IntPtr, string) key in owned)
            {
                liveBlocks.Remove(parts[key]);
                Marshal.FreeHGlobal(parts[key]);
                parts.Remove(key);
            }
        }
        Marshal.FreeHGlobal((IntPtr)block);
    }

    // ---- memory ----
    internal static void* bnf(ulong size) { return Alloc(size); }
    internal static void* AllocateBlock(ulong size) { return Alloc(size); }
    internal static void* @new(ulong size) { return Alloc(size); }
    internal static void* MemoryAlloc(ulong size) { return Alloc(size); }
    internal static void MemoryFree(void* block) { Free(block); }
    internal static void delete(void* block, ulong size) { Free(block); }
    internal static void delete(ZalviRio.Feature.MF_SurfacePoint* block) { Free(block); }
    internal static void bne(void* block) { Free(block); }

    /// <summary>C++ delete of a kernel object: destructor, then its memory.</summary>
    internal static void DestroyObject(void* obj) { Free(obj); }


    // ---- licence: no licence is installed on this machine ----
    /// <summary>Activation of a licence: always "no licence found" (no key, no server here).</summary>
    internal static ZalviRio.Security.MEActiveLicenseReturn ActivateLicense(string server, string productKey, ref ZalviRio.Security.MActiveLicenseInfo info)
    {
        info = default(ZalviRio.Security.MActiveLicenseInfo);
        return ZalviRio.Security.MEActiveLicenseReturn.enumActiveLicenseReturnNoLicenseFound;
    }

    /// <summary>Re-activation of the last licence: none was ever activated (non-zero = failure).</summary>
    internal static int bve() { return 1; }

    /// <summary>Release of the licence: nothing held, nothing to do.</summary>
    internal static int bvd() { return 0; }

    // ---- C++ runtime start-up pieces ----
    internal static int anx;
    internal static delegate*<void>* aqd;
    internal static delegate*<void>* aqh;
    internal static ulong aqe;
    private static object moduleLockObject;

    internal static void blv(d.LanguageSupport* languageSupport) { }
    internal static void bly() { }
    internal static void RunAppExitCallback() { }
    internal static void bml(object value) { moduleLockObject = value; }
    internal static object bmm() { return moduleLockObject; }
    internal static void bmn() { moduleLockObject = null; }

    internal static void ThrowNestedLoadError(Exception loadError, Exception cleanupError)
    {
        throw new TypeInitializationException("ZalviRio", cleanupError ?? loadError);
    }

    internal static void ThrowModuleLoadErrorWithInner(string message, Exception inner)
    {
        throw new TypeLoadException(message, inner);
    }

    internal static void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
    {
        for (ulong i = count; i > 0; i--)
        {
            destructor((byte*)ptr + (i - 1) * size);
        }
    }

    private static readonly IntPtr unknownTypeName = Marshal.StringToHGlobalAnsi("native kernel object");

    /// <summary>No C++ run-time type information here: every object reads as the same unnamed type.</summary>
    internal static void* __RTtypeid(void* obj) { return null; }
    internal static sbyte* TypeInfoName(type_info* type) { return (sbyte*)unknownTypeName; }

    /// <summary>
    /// Wrapper creation by the native object's run-time type: no type information is available
    /// here, so these fail as the wrapper does for a type it does not know.
    /// </summary>
    internal static ZalviRio.General.MGComp CreateCompWrapper(ZalviRio.General.GComp* native) { return ThrowCompWrap(native); }
    internal static ZalviRio.Feature.MGFeature CreateFeatureWrapper(ZalviRio.Feature.GFeature* native) { return ThrowFeatureWrap(native); }
    internal static ZalviRio.Feature.MMFeature CreateMFeatureWrapper(ZalviRio.Feature.MFeature* native) { return ThrowMFeatureWrap(native); }

    /// <summary>
    /// A kernel operation of the .NET API whose entry the wrapper source lacks: nothing is
    /// computed; the wrapper hands back an empty result.
    /// </summary>
    internal static void KernelCall(string operation) { }

    /// <summary>
    /// Status an operation of the kernel returns when it does not run: no licence, no engine
    /// (non-zero: the wrapper and its callers take 0 as success).
    /// </summary>
    internal const int KernelRefused = -1;

    // ---- state kept for objects the wrapper fills and reads back ----
    // Cloud points, iterator positions and stripe data live here (per native object); matrices
    // live in their own native block (3x3: nine doubles row by row; 3x4: the 3x3 rotation, then
    // the translation).

    private static readonly Dictionary<IntPtr, List<ZalviRio.Point.GPointDouble>> cloudPoints = new Dictionary<IntPtr, List<ZalviRio.Point.GPointDouble>>();
    private static readonly Dictionary<IntPtr, (IntPtr cloud, ulong index)> iterators = new Dictionary<IntPtr, (IntPtr, ulong)>();
    private static readonly Dictionary<IntPtr, StripeState> stripes = new Dictionary<IntPtr, StripeState>();

    private sealed class StripeState
    {
        public IntPtr Points;
        public uint Count;
        public ZalviRio.Point.GPointDouble? SensorPosition;
        public ZalviRio.Math.GVector3? SensorDirection;
    }

    private static void DropState(IntPtr obj)
    {
        cloudPoints.Remove(obj);
        iterators.Remove(obj);
        if (stripes.TryGetValue(obj, out StripeState stripe))
        {
            if (stripe.Points != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(stripe.Points);
            }
            stripes.Remove(obj);
        }
    }

    private static List<ZalviRio.Point.GPointDouble> CloudList(void* cloud)
    {
        if (!cloudPoints.TryGetValue((IntPtr)cloud, out List<ZalviRio.Point.GPointDouble> points))
        {
            points = new List<ZalviRio.Point.GPointDouble>();
            cloudPoints[(IntPtr)cloud] = points;
        }
        return points;
    }

    internal static void CloudAddPoint(ZalviRio.Cloud.GCloud* cloud, ZalviRio.Point.GPointDouble point)
    {
        lock (kernelLock)
        {
            CloudList(cloud).Add(point);
        }
    }

    internal static ulong CloudPointCount(ZalviRio.Cloud.GCloud* cloud)
    {
        lock (kernelLock)
        {
            return cloudPoints.TryGetValue((IntPtr)cloud, out List<ZalviRio.Point.GPointDouble> points) ? (ulong)points.Count : 0ul;
        }
    }

    internal static void CloudAppend(ZalviRio.Cloud.GCloud* cloud, ZalviRio.Cloud.GCloud* other)
    {
        lock (kernelLock)
        {
            CloudList(cloud).AddRange(CloudList(other).ToArray());
        }
    }

    internal static void CloudTransform(ZalviRio.Cloud.GCloud* cloud, ZalviRio.Math.Matrix3x4* matrix)
    {
        lock (kernelLock)
        {
            List<ZalviRio.Point.GPointDouble> points = CloudList(cloud);
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = Matrix34Apply(matrix, points[i]);
            }
        }
    }

    internal static void InitCloudIterator(ZalviRio.Cloud.GCloud.Iterator* iterator, ZalviRio.Cloud.GCloud* cloud, ulong index, bool scanDirection)
    {
        lock (kernelLock)
        {
            iterators[(IntPtr)iterator] = ((IntPtr)cloud, index);
        }
    }

    /// <summary>Moves the iterator to index; true while it is on a point.</summary>
    private static bool MoveIterator(void* iterator, Func<ulong, ulong> move)
    {
        lock (kernelLock)
        {
            if (!iterators.TryGetValue((IntPtr)iterator, out (IntPtr cloud, ulong index) it))
            {
                return false;
            }
            it.index = move(it.index);
            iterators[(IntPtr)iterator] = it;
            return it.index < CloudPointCount((ZalviRio.Cloud.GCloud*)it.cloud);
        }
    }


    internal static bool bti(ZalviRio.Cloud.GCloud.Iterator* iterator, ulong index) { return MoveIterator(iterator, _ => index); }
    internal static bool bth(ZalviRio.Cloud.GCloud.Iterator* iterator) { return MoveIterator(iterator, i => i + 1); }
    internal static bool bth(ZalviRio.Cloud.GCloud.Iterator* iterator, ulong step) { return MoveIterator(iterator, i => i + step); }

    internal static ulong bta(ZalviRio.Cloud.GCloud.Iterator* iterator)
    {
        lock (kernelLock)
        {
            return iterators.TryGetValue((IntPtr)iterator, out (IntPtr cloud, ulong index) it) ? it.index : 0ul;
        }
    }

    /// <summary>The point the iterator is on; false when it is past the end.</summary>
    internal static bool IteratorPoint(ZalviRio.Cloud.GCloud.Iterator* iterator, out ZalviRio.Point.GPointDouble point)
    {
        lock (kernelLock)
        {
            point = default(ZalviRio.Point.GPointDouble);
            if (!iterators.TryGetValue((IntPtr)iterator, out (IntPtr cloud, ulong index) it)
                || !cloudPoints.TryGetValue(it.cloud, out List<ZalviRio.Point.GPointDouble> points)
                || it.index >= (ulong)points.Count)
            {
                return false;
            }
            point = points[(int)it.index];
            return true;
        }
    }

    /// <summary>Empties a cloud (the wrapper's Empty).</summary>
    internal static void bsl(ZalviRio.Cloud.GCloud* cloud)
    {
        lock (kernelLock)
        {
            CloudList(cloud).Clear();
        }
    }

    internal static void StripeSetNumberOfPoints(ZalviRio.Scanner.StripeData* stripe, uint count)
    {
        lock (kernelLock)
        {
            if (!stripes.TryGetValue((IntPtr)stripe, out StripeState state))
            {
                state = new StripeState();
                stripes[(IntPtr)stripe] = state;
            }
            int bytes = (int)Math.Max(1u, count) * sizeof(ZalviRio.Point.GPointDouble);
            state.Points = state.Points == IntPtr.Zero ? Marshal.AllocHGlobal(bytes) : Marshal.ReAllocHGlobal(state.Points, (IntPtr)bytes);
            for (int i = 0; i < bytes; i++)
            {
                ((byte*)state.Points)[i] = 0;
            }
            state.Count = count;
        }
    }

    /// <summary>The stripe's points (stored one after the other) and how many there are.</summary>
    internal static ZalviRio.Point.GPointDouble* StripePoints(ZalviRio.Scanner.StripeData* stripe, out uint count)
    {
        lock (kernelLock)
        {
            count = 0;
            if (!stripes.TryGetValue((IntPtr)stripe, out StripeState state))
            {
                return null;
            }
            count = state.Count;
            return (ZalviRio.Point.GPointDouble*)state.Points;
        }
    }

    internal static void SensorSetPosition(ZalviRio.Scanner.SensorData* sensor, ZalviRio.Point.GPointDouble? position)
    {
        lock (kernelLock)
        {
            StripeOf(sensor).SensorPosition = position;
        }
    }

    internal static ZalviRio.Point.GPointDouble? SensorGetPosition(ZalviRio.Scanner.SensorData* sensor)
    {
        lock (kernelLock)
        {
            return StripeOf(sensor).SensorPosition;
        }
    }

    internal static void SensorSetDirection(ZalviRio.Scanner.SensorData* sensor, ZalviRio.Math.GVector3? direction)
    {
        lock (kernelLock)
        {
            StripeOf(sensor).SensorDirection = direction;
        }
    }

    internal static ZalviRio.Math.GVector3? SensorGetDirection(ZalviRio.Scanner.SensorData* sensor)
    {
        lock (kernelLock)
        {
            return StripeOf(sensor).SensorDirection;
        }
    }

    private static StripeState StripeOf(void* sensor)
    {
        if (!stripes.TryGetValue((IntPtr)sensor, out StripeState state))
        {
            state = new StripeState();
            stripes[(IntPtr)sensor] = state;
        }
        return state;
    }

    // Matrices: the values sit in the matrix's own block.
    internal static void cby(ZalviRio.Math.Matrix3x3* matrix) { SetIdentity((double*)matrix, false); }
    internal static void cbw(ZalviRio.Math.Matrix3x3* matrix) { Clear((double*)matrix, 9); }
    internal static bool cbx(ZalviRio.Math.Matrix3x3* matrix) { return AllZero((double*)matrix, 9); }
    internal static bool ccb(ZalviRio.Math.Matrix3x3* matrix, ZalviRio.Math.Matrix3x3* other) { return SameValues((double*)matrix, (double*)other, 9); }
    internal static bool cca(ZalviRio.Math.Matrix3x3* matrix, ZalviRio.Math.Matrix3x3* other) { return !SameValues((double*)matrix, (double*)other, 9); }
    internal static void ccw(ZalviRio.Math.Matrix3x4* matrix) { SetIdentity((double*)matrix, true); }
    internal static bool bbr(ZalviRio.Math.Matrix3x4* matrix)
    {
        double* identity = stackalloc double[12];
        SetIdentity(identity, true);
        return SameValues((double*)matrix, identity, 12);
    }

    internal static bool cce(ZalviRio.Math.Matrix3x4* matrix) { return AllZero((double*)matrix, 12); }
    internal static bool ccy(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Math.Matrix3x4* other) { return SameValues((double*)matrix, (double*)other, 12); }
    internal static bool ccx(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Math.Matrix3x4* other) { return !SameValues((double*)matrix, (double*)other, 12); }

    /// <summary>A new 3x4 matrix is the identity.</summary>
    internal static ZalviRio.Math.Matrix3x4* axq(ZalviRio.Math.Matrix3x4* matrix) { SetIdentity((double*)matrix, true); return matrix; }

    /// <summary>A new 3x4 matrix is the identity.</summary>

    internal static void Matrix33Set(ZalviRio.Math.Matrix3x3* matrix, double* values) { Copy(values, (double*)matrix, 9); }
    internal static void Matrix33Get(ZalviRio.Math.Matrix3x3* matrix, double* values) { Copy((double*)matrix, values, 9); }
    internal static void Matrix34SetRotation(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Math.Matrix3x3* rotation) { Copy((double*)rotation, (double*)matrix, 9); }
    internal static void Matrix34GetRotation(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Math.Matrix3x3* rotation) { Copy((double*)matrix, (double*)rotation, 9); }
    internal static void Matrix34SetTranslation(ZalviRio.Math.Matrix3x4* matrix, double x, double y, double z) { double* m = (double*)matrix; m[9] = x; m[10] = y; m[11] = z; }
    internal static ZalviRio.Math.GVector3 Matrix34GetTranslation(ZalviRio.Math.Matrix3x4* matrix) { double* m = (double*)matrix; return new ZalviRio.Math.GVector3 { x = m[9], y = m[10], z = m[11] }; }

    /// <summary>result = left * right (apply right first, then left).</summary>
    internal static void Matrix34Multiply(ZalviRio.Math.Matrix3x4* left, ZalviRio.Math.Matrix3x4* right, ZalviRio.Math.Matrix3x4* result)
    {
        double* a = (double*)left;
        double* b = (double*)right;
        double* r = stackalloc double[12];
        for (int row = 0; row < 3; row++)
        {
            for (int col = 0; col < 3; col++)
            {
                r[row * 3 + col] = a[row * 3] * b[col] + a[row * 3 + 1] * b[3 + col] + a[row * 3 + 2] * b[6 + col];
            }
            r[9 + row] = a[row * 3] * b[9] + a[row * 3 + 1] * b[10] + a[row * 3 + 2] * b[11] + a[9 + row];
        }
        Copy(r, (double*)result, 12);
    }

    internal static ZalviRio.Point.GPointDouble Matrix34Apply(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Point.GPointDouble p)
    {
        double* m = (double*)matrix;
        return new ZalviRio.Point.GPointDouble
        {
            x = m[0] * p.x + m[1] * p.y + m[2] * p.z + m[9],
            y = m[3] * p.x + m[4] * p.y + m[5] * p.z + m[10],
            z = m[6] * p.x + m[7] * p.y + m[8] * p.z + m[11],
        };
    }

    /// <summary>Uniform scaling by scale about center.</summary>
    internal static void Matrix34InitScale(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Point.GPointDouble center, double scale)
    {
        double* m = (double*)matrix;
        Clear(m, 12);
        m[0] = m[4] = m[8] = scale;
        m[9] = center.x * (1 - scale);
        m[10] = center.y * (1 - scale);
        m[11] = center.z * (1 - scale);
    }

    private static void SetIdentity(double* m, bool withTranslation)
    {
        Clear(m, withTranslation ? 12 : 9);
        m[0] = m[4] = m[8] = 1.0;
    }

    private static void Clear(double* m, int n)
    {
        for (int i = 0; i < n; i++)
        {
            m[i] = 0.0;
        }
    }

    private static void Copy(double* from, double* to, int n)
    {
        for (int i = 0; i < n; i++)
        {
            to[i] = from[i];
        }
    }

    private static bool AllZero(double* m, int n)
    {
        for (int i = 0; i < n; i++)
        {
            if (m[i] != 0.0)
            {
                return false;
            }
        }
        return true;
    }

    private static bool SameValues(double* a, double* b, int n)
    {
        for (int i = 0; i < n; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }
        return true;
    }

    // ---- kernel entries: nothing computed ----
    internal static ZalviRio.Feature.MF_SquareSlot* MF_SquareSlot_Construct(ZalviRio.Feature.MF_SquareSlot* p0) { return p0; }
    internal static int MF_SquareSlot_SetNominal(ZalviRio.Feature.MF_SquareSlot* p0, ZalviRio.Feature.FSquareSlot* p1) { return default(int); }
    internal static ZalviRio.Feature.FSquareSlot* MF_SquareSlot_GetNominal(ZalviRio.Feature.MF_SquareSlot* p0) { return (ZalviRio.Feature.FSquareSlot*)Part(p0, "MF_SquareSlot_GetNominal"); }
    internal static ZalviRio.Feature.FSquareSlot* MF_SquareSlot_GetResult(ZalviRio.Feature.MF_SquareSlot* p0) { return (ZalviRio.Feature.FSquareSlot*)Part(p0, "MF_SquareSlot_GetResult"); }
    internal static ZalviRio.Feature.FSquareSlot* FSquareSlot_CopyConstruct(ZalviRio.Feature.FSquareSlot* p0, ZalviRio.Feature.FSquareSlot* p1) { return p0; }
    internal static ZalviRio.Feature.FSurfacePoint* boi(ZalviRio.Feature.FSurfacePoint* p0) { return p0; }
    internal static ZalviRio.Feature.FCircle* bmz(ZalviRio.Feature.FCircle* p0) { return p0; }
    internal static ZalviRio.Feature.MF_RegularPolygon* MF_RegularPolygon_Construct(ZalviRio.Feature.MF_RegularPolygon* p0) { return p0; }
    internal static ZalviRio.Feature.MF_RoundSlot* MF_RoundSlot_Construct(ZalviRio.Feature.MF_RoundSlot* p0) { return p0; }
    internal static ZalviRio.PolyLine.GMultiLine* bvg(ZalviRio.PolyLine.GMultiLine* p0) { return p0; }
    internal static ZalviRio.Feature.MF_Sphere* MF_Sphere_Construct(ZalviRio.Feature.MF_Sphere* p0) { return p0; }
    internal static void DestroyThermometer(ZalviRio.General.Thermometer* p0) { }
    internal static sbyte* AssignCString(ZalviRio.General.ZalroRo* p0, ushort* p1, int p2) { return null; }
    internal static double ComputeMultiLineLength(ZalviRio.PolyLine.GMultiLine* p0) { return default(double); }
    internal static void BuildMesh(ZalviRio.Mesh.GPolyhedron* p0, void* p1, int p2, void* p3, int p4, void* p5, int p6, float* p7, ZalviRio.General.Thermometer* p8) { }
    internal static uint VertexCount(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static uint IndexCount(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static void FillFloatStorage(rsh.Collection.FloatSpan.Storage* p0, float* p1, long p2) { }
    internal static void FillPointViewStorage(rsh.Collection.PointView.Storage* p0, ZalviRio.Point.GPointDouble* p1, long p2) { }
    internal static void FillPointSpanStorage(rsh.Collection.PointSpan.Storage* p0, ZalviRio.Point.GPointDouble* p1, long p2) { }
    internal static void cin(ZalviRio.Cloud.GCloud.Iterator* p0) { }
    internal static ZalviRio.Scanner.SensorData* bcx(ZalviRio.Scanner.SensorData* p0, long p1, long p2) { return p0; }
    internal static ZalviRio.Feature.FRoundSlot* boa(ZalviRio.Feature.FRoundSlot* p0) { return p0; }
    internal static ZalviRio.Feature.FCone* bni(ZalviRio.Feature.FCone* p0) { return p0; }
    internal static ZalviRio.Feature.MF_Circle* cep(ZalviRio.Feature.MF_Circle* p0) { return p0; }
    internal static ZalviRio.Feature.VWMM.InputParameter* bua(ZalviRio.Feature.VWMM.InputParameter* p0) { return p0; }
    internal static void btz(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static ZalviRio.Feature.MF_Cone* MF_Cone_Construct(ZalviRio.Feature.MF_Cone* p0) { return p0; }
    internal static ZalviRio.Scanner.GridOptions* axy(ZalviRio.Scanner.GridOptions* p0) { return p0; }
    internal static ZalviRio.Feature.FRegularPolygon* bnw(ZalviRio.Feature.FRegularPolygon* p0) { return p0; }
    internal static ZalviRio.Cloud.GCloud* bok(ZalviRio.Cloud.GCloud* p0, int p1, int p2, ulong p3, bool p4, void* p5) { return p0; }
    internal static ZalviRio.Feature.MF_ExtendedSurfacePoint* MF_ExtendedSurfacePoint_Construct(ZalviRio.Feature.MF_ExtendedSurfacePoint* p0) { return p0; }
    internal static ZalviRio.Feature.MF_Cylinder* MF_Cylinder_Construct(ZalviRio.Feature.MF_Cylinder* p0) { return p0; }
    internal static ZalviRio.Feature.MF_SurfacePoint* cfd(ZalviRio.Feature.MF_SurfacePoint* p0) { return p0; }
    internal static ZalviRio.Feature.FLine* bnu(ZalviRio.Feature.FLine* p0) { return p0; }
    internal static ZalviRio.Feature.FSphere* bod(ZalviRio.Feature.FSphere* p0) { return p0; }
    internal static ZalviRio.Feature.FSquareSlot* bof(ZalviRio.Feature.FSquareSlot* p0) { return p0; }
    internal static ZalviRio.Feature.FCylinder* bnr(ZalviRio.Feature.FCylinder* p0) { return p0; }
    internal static ZalviRio.Mesh.GPolyhedron* bxl(ZalviRio.Mesh.GPolyhedron* p0) { return p0; }
    internal static void bsy(ZalviRio.General.ZalroRo* p0, ZalviRio.General.ZalroRo* p1) { }
    internal static void bsz(ZalviRio.General.ZalroRo* p0) { }
    internal static double cao(ZalviRio.Mesh.GPolyhedron* p0) { return default(double); }
    internal static int cak(ZalviRio.Mesh.GPolyhedron* p0) { return default(int); }
    internal static double cai(ZalviRio.Mesh.GPolyhedron* p0) { return default(double); }
    internal static int cah(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return default(int); }
    internal static double cag(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return default(double); }
    internal static int cae(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return KernelRefused; }
    internal static void cad(ZalviRio.Mesh.GPolyhedron* p0, short p1) { }
    internal static void cac(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static void caa(ZalviRio.Mesh.GPolyhedron* p0, int p1) { }
    internal static uint bzz(ZalviRio.Mesh.GPolyhedron* p0, short p1) { return default(uint); }
    internal static void bzy(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static int bzx(ZalviRio.Mesh.GPolyhedron* p0, float p1, float p2) { return default(int); }
    internal static void bzw(ZalviRio.Mesh.GPolyhedron* p0, int p1) { }
    internal static void bzv(ZalviRio.Mesh.GPolyhedron* p0, int p1, int p2, void* p3) { }
    internal static int bzs(ZalviRio.Mesh.GPolyhedron* p0, ZalviRio.PolyLine.GMultiLine* p1, float p2) { return KernelRefused; }
    internal static int byg(ZalviRio.Mesh.GPolyhedron* p0, float p1) { return KernelRefused; }
    internal static int byc(ZalviRio.Mesh.GPolyhedron* p0, float p1, bool p2) { return KernelRefused; }
    internal static void bya(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static void bxz(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static uint bxy(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return default(uint); }
    internal static void bxw(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static uint bxv(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static uint bxu(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static bool bxt(ZalviRio.Mesh.GPolyhedron* p0) { return default(bool); }
    internal static void bxs(ZalviRio.Mesh.GPolyhedron* p0, float p1, float p2) { }
    internal static void bxr(ZalviRio.Mesh.GPolyhedron* p0, ushort p1, bool p2) { }
    internal static void bxq(ZalviRio.Mesh.GPolyhedron* p0, ushort p1, ushort p2) { }
    internal static uint bxo(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static uint bxn(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static void cbi(ZalviRio.Mesh.GPolyhedron* p0, ZalviRio.Mesh.GPolyhedron* p1) { }
    internal static void ccd(ZalviRio.Math.Matrix3x4* p0, double p1, ZalviRio.Math.Matrix3x4* p2, ZalviRio.Math.Matrix3x4* p3) { }
    internal static void cbv(ZalviRio.Math.Matrix3x3* p0, double p1) { }
    internal static void cbu(ZalviRio.Math.Matrix3x3* p0, double p1) { }
    internal static void cbt(ZalviRio.Math.Matrix3x3* p0, double p1) { }
    internal static int cbs(ZalviRio.Math.Matrix3x3* p0, double p1, double p2, double p3, short p4, short p5) { return KernelRefused; }
    internal static void cbo(ZalviRio.Math.Matrix3x3* p0, ZalviRio.Math.Matrix3x3* p1, ZalviRio.Math.Matrix3x3* p2, ZalviRio.Math.Matrix3x3* p3) { }
    internal static void cbn(ZalviRio.Math.Matrix3x3* p0, ZalviRio.Math.Matrix3x3* p1) { }
    internal static void cbm(ZalviRio.Math.Matrix3x3* p0, double p1, ZalviRio.Math.Matrix3x3* p2, ZalviRio.Math.Matrix3x3* p3) { }
    internal static int cem(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MComputationMethod p1, ZalviRio.Feature.VWMM.InputParameter* p2, ZalviRio.Feature.VWMM.OutputInformation* p3, ZalviRio.General.GComp* p4) { return KernelRefused; }
    internal static void cel(ZalviRio.Feature.MFeature* p0) { }
    internal static void cek(ZalviRio.Feature.MFeature* p0) { }
    internal static void cej(ZalviRio.Feature.MFeature* p0, ZalviRio.General.GComp* p1) { }
    internal static bool ceh(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MMF_ELEMENT p1) { return default(bool); }
    internal static void cec(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MMF_ELEMENT p1) { }
    internal static void cdy(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MMF_ELEMENT p1, float p2, ZalviRio.PolyLine.GMultiLine* p3) { }
    internal static ZalviRio.Feature.MComputationMethod cdv(ZalviRio.Feature.MFeature* p0) { return default(ZalviRio.Feature.MComputationMethod); }
    internal static uint cdu(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static void cdt(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MComputationMethod p1, uint p2) { }
    internal static uint cdq(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static void cdo(ZalviRio.Feature.MFeature* p0) { }
    internal static uint cdh(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static uint cdb(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static void bnb(ZalviRio.Feature.FCircle* p0, double p1) { }
    internal static double bnc(ZalviRio.Feature.FCircle* p0) { return default(double); }
    internal static int boc(ZalviRio.Feature.FRoundSlot* p0, ZalviRio.Cloud.GCloud* p1, ZalviRio.Feature.MMF_CreateMethod_RoundSlot p2, ZalviRio.Cloud.GCloud* p3, ZalviRio.Cloud.GCloud* p4) { return KernelRefused; }
    internal static bool btx() { return default(bool); }
    internal static int MF_RoundSlot_SetNominal(ZalviRio.Feature.MF_RoundSlot* p0, ZalviRio.Feature.FRoundSlot* p1) { return default(int); }
    internal static ZalviRio.Feature.FRoundSlot* MF_RoundSlot_GetNominal(ZalviRio.Feature.MF_RoundSlot* p0) { return (ZalviRio.Feature.FRoundSlot*)Part(p0, "MF_RoundSlot_GetNominal"); }
    internal static ZalviRio.Feature.FRoundSlot* MF_RoundSlot_GetResult(ZalviRio.Feature.MF_RoundSlot* p0) { return (ZalviRio.Feature.FRoundSlot*)Part(p0, "MF_RoundSlot_GetResult"); }
    internal static ZalviRio.Feature.FRoundSlot* FRoundSlot_CopyConstruct(ZalviRio.Feature.FRoundSlot* p0, ZalviRio.Feature.FRoundSlot* p1) { return p0; }
    internal static int MF_Circle_SetNominal(ZalviRio.Feature.MF_Circle* p0, ZalviRio.Feature.FCircle* p1) { return default(int); }
    internal static ZalviRio.Feature.FCircle* MF_Circle_GetNominal(ZalviRio.Feature.MF_Circle* p0) { return (ZalviRio.Feature.FCircle*)Part(p0, "MF_Circle_GetNominal"); }
    internal static ZalviRio.Feature.FCircle* MF_Circle_GetResult(ZalviRio.Feature.MF_Circle* p0) { return (ZalviRio.Feature.FCircle*)Part(p0, "MF_Circle_GetResult"); }
    internal static ZalviRio.Feature.FCircle* FCircle_CopyConstruct(ZalviRio.Feature.FCircle* p0, ZalviRio.Feature.FCircle* p1) { return p0; }
    internal static void btw(ZalviRio.Feature.GFeature* p0, ZalviRio.Feature.GFeature* p1) { }
    internal static bool btt(ZalviRio.Feature.GFeature* p0) { return default(bool); }
    internal static void bnv(ZalviRio.Feature.FLine* p0, ZalviRio.PolyLine.GMultiLine* p1) { }
    internal static int cfy(ZalviRio.Feature.MF_SurfacePoint* p0, ZalviRio.Feature.FSurfacePoint* p1) { return default(int); }
    internal static ZalviRio.Feature.FSurfacePoint* cfx(ZalviRio.Feature.MF_SurfacePoint* p0) { return (ZalviRio.Feature.FSurfacePoint*)Part(p0, "cfx"); }
    internal static ZalviRio.Feature.FSurfacePoint* boi(ZalviRio.Feature.FSurfacePoint* p0, ZalviRio.Feature.FSurfacePoint* p1) { return p0; }
    internal static ZalviRio.Feature.FSurfacePoint* cfw(ZalviRio.Feature.MF_SurfacePoint* p0) { return (ZalviRio.Feature.FSurfacePoint*)Part(p0, "cfw"); }
    internal static int MF_Cylinder_SetNominal(ZalviRio.Feature.MF_Cylinder* p0, ZalviRio.Feature.FCylinder* p1) { return default(int); }
    internal static ZalviRio.Feature.FCylinder* MF_Cylinder_GetNominal(ZalviRio.Feature.MF_Cylinder* p0) { return (ZalviRio.Feature.FCylinder*)Part(p0, "MF_Cylinder_GetNominal"); }
    internal static ZalviRio.Feature.FCylinder* MF_Cylinder_GetResult(ZalviRio.Feature.MF_Cylinder* p0) { return (ZalviRio.Feature.FCylinder*)Part(p0, "MF_Cylinder_GetResult"); }
    internal static ZalviRio.Feature.FCylinder* FCylinder_CopyConstruct(ZalviRio.Feature.FCylinder* p0, ZalviRio.Feature.FCylinder* p1) { return p0; }
    internal static int MF_Cone_SetNominal(ZalviRio.Feature.MF_Cone* p0, ZalviRio.Feature.FCone* p1) { return default(int); }
    internal static ZalviRio.Feature.FCone* MF_Cone_GetNominal(ZalviRio.Feature.MF_Cone* p0) { return (ZalviRio.Feature.FCone*)Part(p0, "MF_Cone_GetNominal"); }
    internal static ZalviRio.Feature.FCone* MF_Cone_GetResult(ZalviRio.Feature.MF_Cone* p0) { return (ZalviRio.Feature.FCone*)Part(p0, "MF_Cone_GetResult"); }
    internal static ZalviRio.Feature.FCone* FCone_CopyConstruct(ZalviRio.Feature.FCone* p0, ZalviRio.Feature.FCone* p1) { return p0; }
    internal static ZalviRio.Feature.FRegularPolygon* MF_RegularPolygon_GetNominal(ZalviRio.Feature.MF_RegularPolygon* p0) { return (ZalviRio.Feature.FRegularPolygon*)Part(p0, "MF_RegularPolygon_GetNominal"); }
    internal static ZalviRio.Feature.FRegularPolygon* MF_RegularPolygon_GetResult(ZalviRio.Feature.MF_RegularPolygon* p0) { return (ZalviRio.Feature.FRegularPolygon*)Part(p0, "MF_RegularPolygon_GetResult"); }
    internal static ZalviRio.Feature.FRegularPolygon* FRegularPolygon_CopyConstruct(ZalviRio.Feature.FRegularPolygon* p0, ZalviRio.Feature.FRegularPolygon* p1) { return p0; }
    internal static double atr(ZalviRio.Feature.FRegularPolygon* p0) { return default(double); }
    internal static ZalviRio.Scanner.IGridTable* bty(double p0) { return (ZalviRio.Scanner.IGridTable*)Alloc(64); }
    internal static ZalviRio.Scanner.IGridTable* bty(double p0, ZalviRio.Scanner.GridOptions p1) { return (ZalviRio.Scanner.IGridTable*)Alloc(64); }
    internal static void axz(ZalviRio.Scanner.GridOptions* p0, ZalviRio.Scanner.MGridOptionFlags p1) { }
    internal static void cgk(ZalviRio.Scanner.StripeData* p0, uint p1) { }
    internal static void cgi(ZalviRio.Scanner.StripeData* p0, double p1) { }
    internal static void cgg(ZalviRio.Scanner.StripeData* p0) { }
    internal static bool btd(ZalviRio.Cloud.GCloud.Iterator* p0) { return default(bool); }
    internal static int btq(ZalviRio.Cloud.GCloud* p0, ZalviRio.Cloud.GCloud* p1) { return KernelRefused; }
    internal static void bsw(ZalviRio.Cloud.GCloud* p0) { }
    internal static void bsv(ZalviRio.Cloud.GCloud* p0) { }
    internal static float bsr(ZalviRio.Cloud.GCloud* p0) { return default(float); }
    internal static double bsn(ZalviRio.Cloud.GCloud* p0) { return default(double); }
    internal static float bsj(ZalviRio.Cloud.GCloud* p0) { return default(float); }
    internal static float bsi(ZalviRio.Cloud.GCloud* p0) { return default(float); }
    internal static bool bse(ZalviRio.Cloud.GCloud* p0) { return default(bool); }
    internal static void bsc(ZalviRio.Cloud.GCloud* p0, float p1, float p2, float p3, bool p4) { }
    internal static void brz(ZalviRio.Cloud.GCloud* p0) { }
    internal static void bry(ZalviRio.Cloud.GCloud* p0) { }
    internal static void brv(ZalviRio.Cloud.GCloud* p0, ZalviRio.Feature.GFeature* p1) { }
    internal static double brr(ZalviRio.Cloud.GCloud* p0, ZalviRio.Feature.FCone* p1) { return default(double); }
    internal static uint bqv(ZalviRio.Cloud.GCloud* p0) { return default(uint); }
    internal static uint bqu(ZalviRio.Cloud.GCloud* p0) { return default(uint); }
    internal static int bqn(ZalviRio.Cloud.GCloud* p0, ZalviRio.Feature.GFeature* p1, double p2, ZalviRio.Cloud.GCloud* p3, ZalviRio.Cloud.GCloud* p4) { return KernelRefused; }
    internal static int bqc(ZalviRio.Cloud.GCloud* p0) { return default(int); }
    internal static bool bqa(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(bool); }
    internal static void bpy(ZalviRio.Cloud.GCloud* p0) { }
    internal static int bpx(ZalviRio.Cloud.GCloud* p0) { return default(int); }
    internal static double bpu(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(double); }
    internal static void bpt(ZalviRio.Cloud.GCloud* p0) { }
    internal static void bps(ZalviRio.Cloud.GCloud* p0) { }
    internal static int bpq(ZalviRio.Cloud.GCloud* p0, ZalviRio.Cloud.GCloud* p1) { return KernelRefused; }
    internal static int bpo(ZalviRio.Cloud.GCloud* p0, uint p1, ZalviRio.Cloud.GCloud* p2, ZalviRio.Cloud.GCloud* p3) { return KernelRefused; }
    internal static bool boo(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(bool); }
    internal static bool bon(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(bool); }
    internal static bool bwy(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1, float p2) { return default(bool); }
    internal static void bwx(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static void bwv(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1) { }
    internal static void bws(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static void bwr(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static void bwq(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static bool bwp(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1) { return default(bool); }
    internal static bool bwp(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.Feature.GFeature* p1) { return default(bool); }
    internal static int bwn(ZalviRio.PolyLine.GMultiLine* p0) { return default(int); }
    internal static void bwl(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static double bwg(ZalviRio.PolyLine.GMultiLine* p0) { return default(double); }
    internal static double bwf(ZalviRio.PolyLine.GMultiLine* p0) { return default(double); }
    internal static void bwc(ZalviRio.PolyLine.GMultiLine* p0, uint p1) { }
    internal static int bvx(ZalviRio.PolyLine.GMultiLine* p0, uint p1) { return KernelRefused; }
    internal static int bvt(ZalviRio.PolyLine.GMultiLine* p0, uint p1, bool p2) { return KernelRefused; }
    internal static int bvs(ZalviRio.PolyLine.GMultiLine* p0, float p1) { return KernelRefused; }
    internal static int bvr(ZalviRio.PolyLine.GMultiLine* p0, uint p1) { return KernelRefused; }
    internal static uint bvp(ZalviRio.PolyLine.GMultiLine* p0) { return default(uint); }
    internal static int bvn(ZalviRio.PolyLine.GMultiLine* p0, float p1, float p2) { return KernelRefused; }
    internal static int bvm(ZalviRio.PolyLine.GMultiLine* p0, float p1) { return KernelRefused; }
    internal static int bvl(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.Feature.FSquareSlot* p1) { return KernelRefused; }
    internal static int bvk(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1, float p2) { return KernelRefused; }
    internal static int bvj(ZalviRio.PolyLine.GMultiLine* p0, float p1) { return KernelRefused; }
    internal static void cgf(sbyte* p0) { }
    internal static void buz(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static void buy(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static void bux(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static void buq(ZalviRio.Feature.VWMM.InputParameter* p0, bool p1) { }
    internal static bool bup(ZalviRio.Feature.VWMM.InputParameter* p0) { return default(bool); }
    internal static bool buo(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(bool); }
    internal static bool bun(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(bool); }
    internal static void bum(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MProcessingName p1) { }
    internal static void bul(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Cloud.GCloud* p1) { }
    internal static void buk(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, double p2) { }
    internal static void buk(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, int p2) { }
    internal static void buk(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, bool p2) { }
    internal static void buj(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { }
    internal static void bui(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, bool p2) { }
    internal static void buh(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static ZalviRio.Feature.VWMM.MProcessingName bug(ZalviRio.Feature.VWMM.InputParameter* p0) { return default(ZalviRio.Feature.VWMM.MProcessingName); }
    internal static bool buf(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(bool); }
    internal static int bue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(int); }
    internal static double bud(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(double); }
}
