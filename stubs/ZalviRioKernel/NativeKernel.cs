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
    internal static void* AllocateBlock(ulong size) { return Alloc(size); }
    internal static void* @new(ulong size) { return Alloc(size); }
    internal static void* MemoryAlloc(ulong size) { return Alloc(size); }
    internal static void MemoryFree(void* block) { Free(block); }
    internal static void delete(void* block, ulong size) { Free(block); }
    internal static void delete(ZalviRio.Feature.MF_SurfacePoint* block) { Free(block); }
    internal static void ReleaseBlock(void* block) { Free(block); }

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
    internal static int ModuleLoadCount;
    internal static delegate*<void>* __onexitbegin_m;
    internal static delegate*<void>* __onexitend_m;
    internal static ulong __exit_list_size_m;
    private static object moduleLockObject;

    /// <summary>
    /// Nothing is set up for the module in this stub: C++/CLI's LanguageSupport initialization runs
    /// the module's native and managed static initializers, and this one runs none.
    /// </summary>
    internal static void InitializeLanguageSupport(CrtImplementationDetails.LanguageSupport* languageSupport) { }
    /// <summary>
    /// In this stub, final cleanup and the app-exit callback have empty bodies, so functions
    /// recorded between __onexitbegin_m and __onexitend_m are never called. The C++/CLI runtime's
    /// exit step calls the registered exit functions in reverse order.
    /// </summary>
    internal static void RunFinalCleanup() { }
    internal static void RunAppExitCallback() { }
    internal static void SetLockObject(object value) { moduleLockObject = value; }
    internal static object GetLockObject() { return moduleLockObject; }
    internal static void ClearLockObject() { moduleLockObject = null; }

    internal static void ThrowNestedLoadError(Exception loadError, Exception cleanupError)
    {
        throw new TypeInitializationException("ZalviRio", cleanupError ?? loadError);
    }

    internal static void ThrowModuleLoadErrorWithInner(string message, Exception inner)
    {
        throw new TypeLoadException(message, inner);
    }

    /// <summary>
    /// As in MSVC, elements are destroyed from the last to the first, each size bytes apart. MSVC's
    /// __ehvec_dtor also unwinds when a destructor throws, destroying the remaining elements before
    /// the exception goes on. This stub has no such handling: an exception leaves the earlier
    /// elements undestroyed.
    /// </summary>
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
    /// <summary>
    /// No run-time type information exists in this stub. __RTtypeid returns null for every object,
    /// whereas MSVC's __RTtypeid returns the object's dynamic type_info and throws bad_typeid for a
    /// null pointer. TypeInfoName ignores its argument and gives the same fixed string for any
    /// type, whereas type_info::name gives each type's own name.
    /// </summary>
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


    internal static bool IteratorReset(ZalviRio.Cloud.GCloud.Iterator* iterator, ulong index) { return MoveIterator(iterator, _ => index); }
    internal static bool IteratorIncrement(ZalviRio.Cloud.GCloud.Iterator* iterator) { return MoveIterator(iterator, i => i + 1); }
    internal static bool IteratorIncrement(ZalviRio.Cloud.GCloud.Iterator* iterator, ulong step) { return MoveIterator(iterator, i => i + step); }

    internal static ulong IteratorGetCurrentIndex(ZalviRio.Cloud.GCloud.Iterator* iterator)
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
    internal static void CloudEmpty(ZalviRio.Cloud.GCloud* cloud)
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
    internal static void Matrix33InitIdentity(ZalviRio.Math.Matrix3x3* matrix) { SetIdentity((double*)matrix, false); }
    internal static void Matrix33InitNull(ZalviRio.Math.Matrix3x3* matrix) { Clear((double*)matrix, 9); }
    internal static bool Matrix33IsNull(ZalviRio.Math.Matrix3x3* matrix) { return AllZero((double*)matrix, 9); }
    internal static bool Matrix33IsEqual(ZalviRio.Math.Matrix3x3* matrix, ZalviRio.Math.Matrix3x3* other) { return SameValues((double*)matrix, (double*)other, 9); }
    internal static bool Matrix33IsNotEqual(ZalviRio.Math.Matrix3x3* matrix, ZalviRio.Math.Matrix3x3* other) { return !SameValues((double*)matrix, (double*)other, 9); }
    internal static void Matrix34InitIdentity(ZalviRio.Math.Matrix3x4* matrix) { SetIdentity((double*)matrix, true); }
    internal static bool Matrix34IsIdentity(ZalviRio.Math.Matrix3x4* matrix)
    {
        double* identity = stackalloc double[12];
        SetIdentity(identity, true);
        return SameValues((double*)matrix, identity, 12);
    }

    internal static bool Matrix34IsNull(ZalviRio.Math.Matrix3x4* matrix) { return AllZero((double*)matrix, 12); }
    internal static bool Matrix34IsEqual(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Math.Matrix3x4* other) { return SameValues((double*)matrix, (double*)other, 12); }
    internal static bool Matrix34IsNotEqual(ZalviRio.Math.Matrix3x4* matrix, ZalviRio.Math.Matrix3x4* other) { return !SameValues((double*)matrix, (double*)other, 12); }

    /// <summary>A new 3x4 matrix is the identity.</summary>
    internal static ZalviRio.Math.Matrix3x4* Matrix3x4_Construct(ZalviRio.Math.Matrix3x4* matrix) { SetIdentity((double*)matrix, true); return matrix; }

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
    internal static ZalviRio.Feature.FSurfacePoint* FSurfacePoint_Construct(ZalviRio.Feature.FSurfacePoint* p0) { return p0; }
    internal static ZalviRio.Feature.FCircle* FCircle_Construct(ZalviRio.Feature.FCircle* p0) { return p0; }
    internal static ZalviRio.Feature.MF_RegularPolygon* MF_RegularPolygon_Construct(ZalviRio.Feature.MF_RegularPolygon* p0) { return p0; }
    internal static ZalviRio.Feature.MF_RoundSlot* MF_RoundSlot_Construct(ZalviRio.Feature.MF_RoundSlot* p0) { return p0; }
    internal static ZalviRio.PolyLine.GMultiLine* GMultiLine_Construct(ZalviRio.PolyLine.GMultiLine* p0) { return p0; }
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
    internal static void DestroyCloudIterator(ZalviRio.Cloud.GCloud.Iterator* p0) { }
    internal static ZalviRio.Scanner.SensorData* SensorData_Construct(ZalviRio.Scanner.SensorData* p0, long p1, long p2) { return p0; }
    internal static ZalviRio.Feature.FRoundSlot* FRoundSlot_Construct(ZalviRio.Feature.FRoundSlot* p0) { return p0; }
    internal static ZalviRio.Feature.FCone* FCone_Construct(ZalviRio.Feature.FCone* p0) { return p0; }
    internal static ZalviRio.Feature.MF_Circle* MF_Circle_Construct(ZalviRio.Feature.MF_Circle* p0) { return p0; }
    internal static ZalviRio.Feature.VWMM.InputParameter* InputParameter_Construct(ZalviRio.Feature.VWMM.InputParameter* p0) { return p0; }
    internal static void DestroyInputParameter(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static ZalviRio.Feature.MF_Cone* MF_Cone_Construct(ZalviRio.Feature.MF_Cone* p0) { return p0; }
    internal static ZalviRio.Scanner.GridOptions* GridOptions_Construct(ZalviRio.Scanner.GridOptions* p0) { return p0; }
    internal static ZalviRio.Feature.FRegularPolygon* FRegularPolygon_Construct(ZalviRio.Feature.FRegularPolygon* p0) { return p0; }
    internal static ZalviRio.Cloud.GCloud* GCloud_Construct(ZalviRio.Cloud.GCloud* p0, int p1, int p2, ulong p3, bool p4, void* p5) { return p0; }
    internal static ZalviRio.Feature.MF_ExtendedSurfacePoint* MF_ExtendedSurfacePoint_Construct(ZalviRio.Feature.MF_ExtendedSurfacePoint* p0) { return p0; }
    internal static ZalviRio.Feature.MF_Cylinder* MF_Cylinder_Construct(ZalviRio.Feature.MF_Cylinder* p0) { return p0; }
    internal static ZalviRio.Feature.MF_SurfacePoint* MF_SurfacePoint_Construct(ZalviRio.Feature.MF_SurfacePoint* p0) { return p0; }
    internal static ZalviRio.Feature.FLine* FLine_Construct(ZalviRio.Feature.FLine* p0) { return p0; }
    internal static ZalviRio.Feature.FSphere* FSphere_Construct(ZalviRio.Feature.FSphere* p0) { return p0; }
    internal static ZalviRio.Feature.FSquareSlot* FSquareSlot_Construct(ZalviRio.Feature.FSquareSlot* p0) { return p0; }
    internal static ZalviRio.Feature.FCylinder* FCylinder_Construct(ZalviRio.Feature.FCylinder* p0) { return p0; }
    internal static ZalviRio.Mesh.GPolyhedron* GPolyhedron_Construct(ZalviRio.Mesh.GPolyhedron* p0) { return p0; }
    internal static void CopyZalroRo(ZalviRio.General.ZalroRo* p0, ZalviRio.General.ZalroRo* p1) { }
    internal static void DestroyZalroRo(ZalviRio.General.ZalroRo* p0) { }
    internal static double PolyhedronGetMaxDimension(ZalviRio.Mesh.GPolyhedron* p0) { return default(double); }
    internal static int PolyhedronIsClosed(ZalviRio.Mesh.GPolyhedron* p0) { return default(int); }
    internal static double PolyhedronGetSignature(ZalviRio.Mesh.GPolyhedron* p0) { return default(double); }
    internal static int PolyhedronGetNumberOfPieces(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return default(int); }
    internal static double PolyhedronAverageEdgeLength(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return default(double); }
    internal static int PolyhedronDetectDoublePrecision(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return KernelRefused; }
    internal static void PolyhedronInvert(ZalviRio.Mesh.GPolyhedron* p0, short p1) { }
    internal static void PolyhedronClear(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static void PolyhedronNormalCompressedUpdate(ZalviRio.Mesh.GPolyhedron* p0, int p1) { }
    internal static uint PolyhedronUpdateTriUsing(ZalviRio.Mesh.GPolyhedron* p0, short p1) { return default(uint); }
    internal static void PolyhedronSetAttribFreeEdge(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static int PolyhedronSetGradientRange(ZalviRio.Mesh.GPolyhedron* p0, float p1, float p2) { return default(int); }
    internal static void PolyhedronSetType(ZalviRio.Mesh.GPolyhedron* p0, int p1) { }
    internal static void PolyhedronOptimStruct(ZalviRio.Mesh.GPolyhedron* p0, int p1, int p2, void* p3) { }
    internal static int PolyhedronDeleteTrianglesOnBorder(ZalviRio.Mesh.GPolyhedron* p0, ZalviRio.PolyLine.GMultiLine* p1, float p2) { return KernelRefused; }
    internal static int PolyhedronReplacePart(ZalviRio.Mesh.GPolyhedron* p0, float p1) { return KernelRefused; }
    internal static int PolyhedronFlatTriangleRepair(ZalviRio.Mesh.GPolyhedron* p0, float p1, bool p2) { return KernelRefused; }
    internal static void PolyhedronRemoveDuplicatedVertex(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static void PolyhedronRemoveInfCoordinate(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static uint PolyhedronBadLinkRepair(ZalviRio.Mesh.GPolyhedron* p0, bool p1) { return default(uint); }
    internal static void PolyhedronClearTextures(ZalviRio.Mesh.GPolyhedron* p0) { }
    internal static uint PolyhedronGetNumberOfStaticTextures(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static uint PolyhedronGetNumberOfTextureMaps(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static bool PolyhedronHasProjectedTextures(ZalviRio.Mesh.GPolyhedron* p0) { return default(bool); }
    internal static void PolyhedronTextureMove(ZalviRio.Mesh.GPolyhedron* p0, float p1, float p2) { }
    internal static void PolyhedronTextureNumberSet(ZalviRio.Mesh.GPolyhedron* p0, ushort p1, bool p2) { }
    internal static void PolyhedronTextureNumberUpdate(ZalviRio.Mesh.GPolyhedron* p0, ushort p1, ushort p2) { }
    internal static uint PolyhedronGetSplitEDataPartNumber(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static uint PolyhedronGetSplitEDataColorTypes(ZalviRio.Mesh.GPolyhedron* p0) { return default(uint); }
    internal static void PolyhedronSwap(ZalviRio.Mesh.GPolyhedron* p0, ZalviRio.Mesh.GPolyhedron* p1) { }
    internal static void Matrix34Interpolate(ZalviRio.Math.Matrix3x4* p0, double p1, ZalviRio.Math.Matrix3x4* p2, ZalviRio.Math.Matrix3x4* p3) { }
    internal static void Matrix33InitRotOx(ZalviRio.Math.Matrix3x3* p0, double p1) { }
    internal static void Matrix33InitRotOy(ZalviRio.Math.Matrix3x3* p0, double p1) { }
    internal static void Matrix33InitRotOz(ZalviRio.Math.Matrix3x3* p0, double p1) { }
    internal static int Matrix33InitRot(ZalviRio.Math.Matrix3x3* p0, double p1, double p2, double p3, short p4, short p5) { return KernelRefused; }
    internal static void Matrix33ComputeSVD(ZalviRio.Math.Matrix3x3* p0, ZalviRio.Math.Matrix3x3* p1, ZalviRio.Math.Matrix3x3* p2, ZalviRio.Math.Matrix3x3* p3) { }
    internal static void Matrix33ComputeGramSchmidtOrtho(ZalviRio.Math.Matrix3x3* p0, ZalviRio.Math.Matrix3x3* p1) { }
    internal static void Matrix33Interpolate(ZalviRio.Math.Matrix3x3* p0, double p1, ZalviRio.Math.Matrix3x3* p2, ZalviRio.Math.Matrix3x3* p3) { }
    internal static int MFeature_SpecificCompute(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MComputationMethod p1, ZalviRio.Feature.VWMM.InputParameter* p2, ZalviRio.Feature.VWMM.OutputInformation* p3, ZalviRio.General.GComp* p4) { return KernelRefused; }
    internal static void MFeature_ClearNominalTable(ZalviRio.Feature.MFeature* p0) { }
    internal static void MFeature_ClearMeasuredOnTable(ZalviRio.Feature.MFeature* p0) { }
    internal static void MFeature_SetMeasuredOn(ZalviRio.Feature.MFeature* p0, ZalviRio.General.GComp* p1) { }
    internal static bool MFeature_IsInitialized(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MMF_ELEMENT p1) { return default(bool); }
    internal static void MFeature_DeleteFeature(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MMF_ELEMENT p1) { }
    internal static void MFeature_Discretize(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MMF_ELEMENT p1, float p2, ZalviRio.PolyLine.GMultiLine* p3) { }
    internal static ZalviRio.Feature.MComputationMethod MFeature_GetComputationMethod(ZalviRio.Feature.MFeature* p0) { return default(ZalviRio.Feature.MComputationMethod); }
    internal static uint MFeature_GetFeatureType(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static void MFeature_SetFeatureType(ZalviRio.Feature.MFeature* p0, ZalviRio.Feature.MComputationMethod p1, uint p2) { }
    internal static uint MFeature_GetNumberOfComments(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static void MFeature_RemoveAllComments(ZalviRio.Feature.MFeature* p0) { }
    internal static uint MFeature_GetNumberOfSettings(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static uint MFeature_GetNumberOfStrategies(ZalviRio.Feature.MFeature* p0) { return default(uint); }
    internal static void FCircle_SetRadius(ZalviRio.Feature.FCircle* p0, double p1) { }
    internal static double FCircle_GetCircumference(ZalviRio.Feature.FCircle* p0) { return default(double); }
    internal static int FRoundSlot_InitBest(ZalviRio.Feature.FRoundSlot* p0, ZalviRio.Cloud.GCloud* p1, ZalviRio.Feature.MMF_CreateMethod_RoundSlot p2, ZalviRio.Cloud.GCloud* p3, ZalviRio.Cloud.GCloud* p4) { return KernelRefused; }
    internal static bool FeatureExtractorDllLoaded() { return default(bool); }
    internal static int MF_RoundSlot_SetNominal(ZalviRio.Feature.MF_RoundSlot* p0, ZalviRio.Feature.FRoundSlot* p1) { return default(int); }
    internal static ZalviRio.Feature.FRoundSlot* MF_RoundSlot_GetNominal(ZalviRio.Feature.MF_RoundSlot* p0) { return (ZalviRio.Feature.FRoundSlot*)Part(p0, "MF_RoundSlot_GetNominal"); }
    internal static ZalviRio.Feature.FRoundSlot* MF_RoundSlot_GetResult(ZalviRio.Feature.MF_RoundSlot* p0) { return (ZalviRio.Feature.FRoundSlot*)Part(p0, "MF_RoundSlot_GetResult"); }
    internal static ZalviRio.Feature.FRoundSlot* FRoundSlot_CopyConstruct(ZalviRio.Feature.FRoundSlot* p0, ZalviRio.Feature.FRoundSlot* p1) { return p0; }
    internal static int MF_Circle_SetNominal(ZalviRio.Feature.MF_Circle* p0, ZalviRio.Feature.FCircle* p1) { return default(int); }
    internal static ZalviRio.Feature.FCircle* MF_Circle_GetNominal(ZalviRio.Feature.MF_Circle* p0) { return (ZalviRio.Feature.FCircle*)Part(p0, "MF_Circle_GetNominal"); }
    internal static ZalviRio.Feature.FCircle* MF_Circle_GetResult(ZalviRio.Feature.MF_Circle* p0) { return (ZalviRio.Feature.FCircle*)Part(p0, "MF_Circle_GetResult"); }
    internal static ZalviRio.Feature.FCircle* FCircle_CopyConstruct(ZalviRio.Feature.FCircle* p0, ZalviRio.Feature.FCircle* p1) { return p0; }
    internal static void GFeature_CopyFeature(ZalviRio.Feature.GFeature* p0, ZalviRio.Feature.GFeature* p1) { }
    internal static bool GFeature_IsInitialized(ZalviRio.Feature.GFeature* p0) { return default(bool); }
    internal static void FLine_Init(ZalviRio.Feature.FLine* p0, ZalviRio.PolyLine.GMultiLine* p1) { }
    internal static int MF_SurfacePoint_SetNominal(ZalviRio.Feature.MF_SurfacePoint* p0, ZalviRio.Feature.FSurfacePoint* p1) { return default(int); }
    internal static ZalviRio.Feature.FSurfacePoint* MF_SurfacePoint_GetNominal(ZalviRio.Feature.MF_SurfacePoint* p0) { return (ZalviRio.Feature.FSurfacePoint*)Part(p0, "MF_SurfacePoint_GetNominal"); }
    internal static ZalviRio.Feature.FSurfacePoint* FSurfacePoint_Construct(ZalviRio.Feature.FSurfacePoint* p0, ZalviRio.Feature.FSurfacePoint* p1) { return p0; }
    internal static ZalviRio.Feature.FSurfacePoint* MF_SurfacePoint_GetResult(ZalviRio.Feature.MF_SurfacePoint* p0) { return (ZalviRio.Feature.FSurfacePoint*)Part(p0, "MF_SurfacePoint_GetResult"); }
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
    internal static double FRegularPolygon_GetOuterDiameter(ZalviRio.Feature.FRegularPolygon* p0) { return default(double); }
    internal static ZalviRio.Scanner.IGridTable* CreateGridTable(double p0) { return (ZalviRio.Scanner.IGridTable*)Alloc(64); }
    internal static ZalviRio.Scanner.IGridTable* CreateGridTable(double p0, ZalviRio.Scanner.GridOptions p1) { return (ZalviRio.Scanner.IGridTable*)Alloc(64); }
    internal static void GridOptionsSetOptionFlags(ZalviRio.Scanner.GridOptions* p0, ZalviRio.Scanner.MGridOptionFlags p1) { }
    internal static void StripeReSize(ZalviRio.Scanner.StripeData* p0, uint p1) { }
    internal static void StripeReduce(ZalviRio.Scanner.StripeData* p0, double p1) { }
    internal static void StripeReverse(ZalviRio.Scanner.StripeData* p0) { }
    internal static bool IteratorIteratesOnScanDir(ZalviRio.Cloud.GCloud.Iterator* p0) { return default(bool); }
    internal static int CloudSwap(ZalviRio.Cloud.GCloud* p0, ZalviRio.Cloud.GCloud* p1) { return KernelRefused; }
    internal static void CloudOpenFile(ZalviRio.Cloud.GCloud* p0) { }
    internal static void CloudCloseFile(ZalviRio.Cloud.GCloud* p0) { }
    internal static float CloudGetMeanDistance(ZalviRio.Cloud.GCloud* p0) { return default(float); }
    internal static double CloudGetMaxDimension(ZalviRio.Cloud.GCloud* p0) { return default(double); }
    internal static float CloudGetValMin(ZalviRio.Cloud.GCloud* p0) { return default(float); }
    internal static float CloudGetValMax(ZalviRio.Cloud.GCloud* p0) { return default(float); }
    internal static bool CloudIsScanningDirectionDefinedOnAllPoints(ZalviRio.Cloud.GCloud* p0) { return default(bool); }
    internal static void CloudSetColor(ZalviRio.Cloud.GCloud* p0, float p1, float p2, float p3, bool p4) { }
    internal static void CloudSetThreadSafe(ZalviRio.Cloud.GCloud* p0) { }
    internal static void CloudSort(ZalviRio.Cloud.GCloud* p0) { }
    internal static void CloudComputeDeviationsToFeature(ZalviRio.Cloud.GCloud* p0, ZalviRio.Feature.GFeature* p1) { }
    internal static double CloudGetMeanDist2Cone(ZalviRio.Cloud.GCloud* p0, ZalviRio.Feature.FCone* p1) { return default(double); }
    internal static uint CloudGetSplitEDataPartNumber(ZalviRio.Cloud.GCloud* p0) { return default(uint); }
    internal static uint CloudGetSplitEDataColorTypes(ZalviRio.Cloud.GCloud* p0) { return default(uint); }
    internal static int CloudAddPointsInOutFeature(ZalviRio.Cloud.GCloud* p0, ZalviRio.Feature.GFeature* p1, double p2, ZalviRio.Cloud.GCloud* p3, ZalviRio.Cloud.GCloud* p4) { return KernelRefused; }
    internal static int CloudPurge(ZalviRio.Cloud.GCloud* p0) { return default(int); }
    internal static bool CloudCompact(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(bool); }
    internal static void CloudOptimStructDisable(ZalviRio.Cloud.GCloud* p0) { }
    internal static int CloudGetOptimStructState(ZalviRio.Cloud.GCloud* p0) { return default(int); }
    internal static double CloudNormalTableGetSize(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(double); }
    internal static void CloudNormalTableOrient(ZalviRio.Cloud.GCloud* p0) { }
    internal static void CloudNormalTableReset(ZalviRio.Cloud.GCloud* p0) { }
    internal static int CloudNormalTableGetCloud(ZalviRio.Cloud.GCloud* p0, ZalviRio.Cloud.GCloud* p1) { return KernelRefused; }
    internal static int CloudNoiseReductionSplit(ZalviRio.Cloud.GCloud* p0, uint p1, ZalviRio.Cloud.GCloud* p2, ZalviRio.Cloud.GCloud* p3) { return KernelRefused; }
    internal static bool CloudIsScanningDirectionDefinedInPatch(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(bool); }
    internal static bool CloudIsScanningPositionDefinedInPatch(ZalviRio.Cloud.GCloud* p0, bool p1) { return default(bool); }
    internal static bool MultiLineIsEqual(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1, float p2) { return default(bool); }
    internal static void MultiLineClear(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static void MultiLineSwap(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1) { }
    internal static void MultiLineRemoveLast(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static void MultiLineRemoveFirst(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static void MultiLineClose(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static bool MultiLineInSamePlane(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1) { return default(bool); }
    internal static bool MultiLineInSamePlane(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.Feature.GFeature* p1) { return default(bool); }
    internal static int MultiLineIsPlanar(ZalviRio.PolyLine.GMultiLine* p0) { return default(int); }
    internal static void MultiLineReverse(ZalviRio.PolyLine.GMultiLine* p0) { }
    internal static double MultiLineGetPerimeter(ZalviRio.PolyLine.GMultiLine* p0) { return default(double); }
    internal static double MultiLineGetPerim2D(ZalviRio.PolyLine.GMultiLine* p0) { return default(double); }
    internal static void MultiLineChangeStart(ZalviRio.PolyLine.GMultiLine* p0, uint p1) { }
    internal static int MultiLineVectorDetach(ZalviRio.PolyLine.GMultiLine* p0, uint p1) { return KernelRefused; }
    internal static int MultiLineReSample(ZalviRio.PolyLine.GMultiLine* p0, uint p1, bool p2) { return KernelRefused; }
    internal static int MultiLineReSampleMaxLength(ZalviRio.PolyLine.GMultiLine* p0, float p1) { return KernelRefused; }
    internal static int MultiLineRemovePoint(ZalviRio.PolyLine.GMultiLine* p0, uint p1) { return KernelRefused; }
    internal static uint MultiLineRemoveNullSegments(ZalviRio.PolyLine.GMultiLine* p0) { return default(uint); }
    internal static int MultiLineFilter(ZalviRio.PolyLine.GMultiLine* p0, float p1, float p2) { return KernelRefused; }
    internal static int MultiLineStraighten90(ZalviRio.PolyLine.GMultiLine* p0, float p1) { return KernelRefused; }
    internal static int MultiLineBestRectangle(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.Feature.FSquareSlot* p1) { return KernelRefused; }
    internal static int MultiLineAdaptNumberOfPoint(ZalviRio.PolyLine.GMultiLine* p0, ZalviRio.PolyLine.GMultiLine* p1, float p2) { return KernelRefused; }
    internal static int MultiLineFilterRadius(ZalviRio.PolyLine.GMultiLine* p0, float p1) { return KernelRefused; }
    internal static void FreeNativeBuffer(sbyte* p0) { }
    internal static void InputParameterLogParameters(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static void InputParameterDefineForDebug(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static void InputParameterUseDefaultOutputDir(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static void InputParameterSetDefaultValues(ZalviRio.Feature.VWMM.InputParameter* p0, bool p1) { }
    internal static bool InputParameterAreMandatoryParametersAvailable(ZalviRio.Feature.VWMM.InputParameter* p0) { return default(bool); }
    internal static bool InputParameterIsParameterMissing(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(bool); }
    internal static bool InputParameterIsParameterDefined(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(bool); }
    internal static void InputParameterSetProcessingName(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MProcessingName p1) { }
    internal static void InputParameterSetAdditionalData(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Cloud.GCloud* p1) { }
    internal static void InputParameterSetValue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, double p2) { }
    internal static void InputParameterSetValue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, int p2) { }
    internal static void InputParameterSetValue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, bool p2) { }
    internal static void InputParameterUnSetValue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { }
    internal static void InputParameterSetValueIfMissing(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1, bool p2) { }
    internal static void InputParameterUnSetAdditionalData(ZalviRio.Feature.VWMM.InputParameter* p0) { }
    internal static ZalviRio.Feature.VWMM.MProcessingName InputParameterGetProcessingName(ZalviRio.Feature.VWMM.InputParameter* p0) { return default(ZalviRio.Feature.VWMM.MProcessingName); }
    internal static bool InputParameterGetBooleanValue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(bool); }
    internal static int InputParameterGetIntValue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(int); }
    internal static double InputParameterGetDoubleValue(ZalviRio.Feature.VWMM.InputParameter* p0, ZalviRio.Feature.VWMM.MInputParameterId p1) { return default(double); }
}
