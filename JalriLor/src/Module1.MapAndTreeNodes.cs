/*
 * Gives raw-memory access to several native containers through 8-byte address slots. The
 * containers are node-based trees keyed by pointer or by entity type, contiguous arrays of 48-byte
 * entity-reference records, 128-byte matrices and 4-byte integers, plus pointer-array buffers. For
 * a container, the first 8 bytes hold either its head-node pointer or its array base, and an
 * iterator is one 8-byte slot holding an element or node address. Allocation helpers check a count
 * against a per-size limit, multiply by the element size and route the request by a 4096-byte
 * threshold. Deallocators free fixed 40- or 48-byte nodes through delete. Many members only pass a
 * pointer through or reinterpret it as another layout at the same address, and the visitor
 * callbacks report A3D_SUCCESS.
 */
using System.Runtime.InteropServices;
using App.NativeLayouts;

internal partial class Module1
{
    /// <summary>
    /// Passes the pointer through unchanged, as the other Return helpers below do; it does no work
    /// beyond giving the value this pointer type at the call site.
    /// </summary>
    internal unsafe static Block16_101* ReturnRhPointer(Block16_101* _Arg)
    {
        return _Arg;
    }

    internal unsafe static MatrixAllocator* ReturnQuPointer(MatrixAllocator* _Arg)
    {
        return _Arg;
    }

    internal unsafe static TreeLinkRef* ReturnQxPointer(TreeLinkRef* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Frees a single node with delete and an explicit 48-byte size, so _Ptr must address one whole
    /// node of that size; the TreeLinkRef argument plays no part in the release.
    /// </summary>
    internal unsafe static void DeallocateRmNode(TreeLinkRef* _Al, Record48Bytes06* _Ptr)
    {
        delete(_Ptr, 48uL);
    }

    /// <summary>
    /// Same 48-byte release as DeallocateRmNode, for the other node layout; only _Ptr is read.
    /// </summary>
    internal unsafe static void DeallocateQsNode(TreeNodeRef* _Al, Record48Bytes07* _Ptr)
    {
        delete(_Ptr, 48uL);
    }

    internal unsafe static PointerLess* ReturnRbPointer(PointerLess* _Arg)
    {
        return _Arg;
    }

    internal unsafe static A3DStepEntityRefManager* ReturnEntityRefPointer(A3DStepEntityRefManager* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Copies the 64-bit address stored in a into _Obj. This is a plain pointer copy: the node _Obj
    /// pointed to before is not released, and both slots end up naming the same node.
    /// </summary>
    internal unsafe static void AssignRmPointer(Record48Bytes06** _Obj, Record48Bytes06** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static void AssignQsPointer(Record48Bytes07** _Obj, Record48Bytes07** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static Record16Bytes62* ReturnQtPointer(Record16Bytes62* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Empty body, so the record at a is left exactly as it was.
    /// </summary>
    internal unsafe static void NoOpRpPointer(Record24Bytes16* a)
    {
    }

    /// <summary>
    /// Reads the address stored in the iterator slot and hands it back as a position in an array of
    /// visitor pointers; a zeroed slot gives null.
    /// </summary>
    internal unsafe static A3DVisitor** GetVisitorIterator(Block8_20* a)
    {
        return (A3DVisitor**)(*(long*)a);
    }

    /// <summary>
    /// Reinterprets the container root as the other layout at the same address; no bytes are read
    /// or moved.
    /// </summary>
    internal unsafe static Record16Bytes61* CastToQwPointer(ContainerRoot* a)
    {
        return (Record16Bytes61*)a;
    }

    internal unsafe static TreeLinkRef* ReturnQxAllocator(TreeLinkRef* a)
    {
        return a;
    }

    /// <summary>
    /// The result is marshalled as a single byte holding 0 or 1 rather than a four-byte BOOL.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsLessThanPointer(PointerLess* a, void** _Left, void** _Right)
    {
        // Compares the two stored addresses as unsigned 64-bit values, which gives pointer keys a
        // strict ordering. For example, 0x10 is less than 0x20, and equal addresses compare
        // not-less, so a key never orders before itself.
        return (ulong)(*(long*)_Left) < (ulong)(*(long*)_Right);
    }

    /// <summary>
    /// The map root's own address is treated as its comparator object, so IsLessThanPointer can be
    /// called with this result.
    /// </summary>
    internal unsafe static PointerLess* CastToRbPointer(MapRoot* a)
    {
        return (PointerLess*)a;
    }

    internal unsafe static TreeNodeRef* ReturnRaAllocator(TreeNodeRef* a)
    {
        return a;
    }

    internal unsafe static PointerLess* CastToRbFromRl(PointerLessHolder* a)
    {
        return (PointerLess*)a;
    }

    /// <summary>
    /// Empty body: the range holds plain pointer slots, and nothing is run for its elements.
    /// </summary>
    internal unsafe static void NoOpQfRange(Block8_20* _First, Block8_20* _Last)
    {
    }

    internal unsafe static void NoOpVisitorRange(A3DVisitor*** _First, A3DVisitor*** _Last)
    {
    }

    internal unsafe static A3DVisitor** ReturnVisitorIterator(A3DVisitor** _Ptr)
    {
        return _Ptr;
    }

    internal static SetBuffer ReturnQgValue(SetBuffer _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Copies the address read through _UIt into the iterator slot, so the iterator now points
    /// where *_UIt pointed.
    /// </summary>
    internal unsafe static void AssignVisitorIterator(Block8_20* _It, A3DVisitor*** _UIt)
    {
        *(long*)_It = *(long*)_UIt;
    }

    internal unsafe static A3DMatrix4x4* ReturnMatrixPointer(A3DMatrix4x4* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static NodeCursor* ReturnCxPointer(NodeCursor* _Arg)
    {
        return _Arg;
    }

    internal unsafe static _One_then_variadic_args_t* ReturnOneThenVariadicArgs(_One_then_variadic_args_t* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads the old address before overwriting the slot and then returns it. If both arguments
    /// name the same slot, the slot keeps its value and that value is returned.
    /// </summary>
    internal unsafe static Record48Bytes06* ExchangeRmPointer(Record48Bytes06** _Val, Record48Bytes06** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes06*)result;
    }

    /// <summary>
    /// Same 48-byte node release as DeallocateRmNode.
    /// </summary>
    internal unsafe static void DeallocateRmNodeAlt(TreeLinkRef* _Al, Record48Bytes06* _Ptr)
    {
        delete(_Ptr, 48uL);
    }

    internal unsafe static void NoOpRmPointer(Record48Bytes06** _Obj)
    {
    }

    /// <summary>
    /// Reinterprets the 16-byte block as an array of two-or-more pointer slots starting at its own
    /// address.
    /// </summary>
    internal unsafe static void** CastToVoidPointers(Block16_100* _Val)
    {
        return (void**)_Val;
    }

    /// <summary>
    /// Swap-and-return for the other 48-byte node pointer: the old value is read first, the new one
    /// is stored, and the old one is returned.
    /// </summary>
    internal unsafe static Record48Bytes07* ExchangeQsPointer(Record48Bytes07** _Val, Record48Bytes07** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes07*)result;
    }

    internal unsafe static void DeallocateQsBlock(TreeNodeRef* _Al, Record48Bytes07* _Ptr)
    {
        delete(_Ptr, 48uL);
    }

    internal unsafe static void NoOpQsPointer(Record48Bytes07** _Obj)
    {
    }

    internal unsafe static Record48Bytes06** ReturnRmPointerRef(Record48Bytes06** _Val)
    {
        return _Val;
    }

    internal unsafe static Record48Bytes06** ReturnRmPointerArg(Record48Bytes06** _Arg)
    {
        return _Arg;
    }

    internal unsafe static Record48Bytes07** ReturnQsPointerRef(Record48Bytes07** _Val)
    {
        return _Val;
    }

    internal unsafe static Record48Bytes07** ReturnQsPointerArg(Record48Bytes07** _Arg)
    {
        return _Arg;
    }

    internal unsafe static Record16Bytes61* ReturnQwPointer(Record16Bytes61* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Hands the record to ReleaseBuffer by reinterpreting its address, so the record's leading
    /// bytes must match the ReleasableBuffer layout.
    /// </summary>
    internal unsafe static void ReleaseRtBuffer(Record16Bytes31* a)
    {
        ReleaseBuffer((ReleasableBuffer*)a);
    }

    internal unsafe static void** CastRhToVoidPointers(Block16_101* _Val)
    {
        return (void**)_Val;
    }

    /// <summary>
    /// Stores the address _It itself, not the value it points to, into the slot.
    /// AssignVisitorIterator instead copies the value read through its argument.
    /// </summary>
    internal unsafe static void StoreVisitorIterator(Block8_07* a, A3DVisitor** _It)
    {
        *(long*)a = (long)_It;
    }

    /// <summary>
    /// Same reinterpreting release as ReleaseRtBuffer for another 16-byte record.
    /// </summary>
    internal unsafe static void ReleaseRwBuffer(Record16Bytes46* a)
    {
        ReleaseBuffer((ReleasableBuffer*)a);
    }

    /// <summary>
    /// A fixed limit that does not depend on the map's contents: 384307168202282325 is the largest
    /// count whose product with 48 fits in 64 bits (384307168202282325 × 48 =
    /// 18446744073709551600).
    /// </summary>
    internal unsafe static ulong MaxNodeCountRp(MapRoot* a)
    {
        return 384307168202282325uL;
    }

    internal unsafe static TreeNodeRef* CastToRaPointer(MapRoot* a)
    {
        return (TreeNodeRef*)a;
    }

    /// <summary>
    /// Same 48-byte-node limit as MaxNodeCountRp, reported from the allocator view.
    /// </summary>
    internal unsafe static ulong MaxNodeCountRa(TreeNodeRef* allocator)
    {
        return 384307168202282325uL;
    }

    internal unsafe static TreeNodeRef* CastRgToRa(TreeTopHolder* a)
    {
        return (TreeNodeRef*)a;
    }

    internal unsafe static Record8Bytes14* ReturnQlPointer(Record8Bytes14* _Arg)
    {
        return _Arg;
    }

    internal unsafe static bool* ReturnBoolPointer(bool* _Arg)
    {
        return _Arg;
    }

    internal unsafe static A3DMatrix4x4* ReturnMatrixPointerB(A3DMatrix4x4* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static A3DMatrix4x4* ReturnMatrixArg(A3DMatrix4x4* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Builds a node holding a copy of *_Val by passing the container's first 8 bytes, its
    /// head-node pointer, to CreateNode along with the container address as allocator. The two tag
    /// parameters only select this overload.
    /// </summary>
    internal unsafe static Record48Bytes06* InsertNodeCopy(ContainerRoot* a, Block16_98* _Val, ContainerRoot._Copy_tag __unnamed001, InsertTag __unnamed002)
    {
        return CreateNode((TreeLinkRef*)a, *(long*)a, _Val);
    }

    internal unsafe static Block16_98* ReturnRxPointer(Block16_98* _Val)
    {
        return _Val;
    }

    internal unsafe static void NoOpRxDeallocate(TreeLinkRef* __unnamed000, Block16_98* _Ptr)
    {
    }

    internal unsafe static void NoOpQmDeallocate(TreeNodeRef* __unnamed000, Block16_100* _Ptr)
    {
    }

    /// <summary>
    /// Same swap-and-return as ExchangeQsPointer, except the new value is read from an untyped
    /// pointer slot.
    /// </summary>
    internal unsafe static Record48Bytes07* ExchangeQsPointerFromVoid(Record48Bytes07** _Val, void** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes07*)result;
    }

    internal unsafe static A3DVisitor** ReturnVisitorPointer(A3DVisitor** _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static void NoOpQwRm(Record16Bytes61* a, Record48Bytes06* _Ptr)
    {
    }

    internal unsafe static Record48Bytes07** ReturnQsPointerG(Record48Bytes07** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void AssignQsPointerFrom(Record48Bytes07** _Obj, Record48Bytes07** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static Record48Bytes07** ReturnQsPointerJ(Record48Bytes07** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same node creation as InsertNodeCopy without the tags: the head pointer comes from the
    /// container's first 8 bytes.
    /// </summary>
    internal unsafe static Record48Bytes06* InsertNodeFromRx(ContainerRoot* a, Block16_98* b)
    {
        return CreateNode((TreeLinkRef*)a, *(long*)a, b);
    }

    internal unsafe static Block16_98* ReturnRxArg(Block16_98* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void** ReturnVoidPointer(void** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void** ReturnVoidPointerArg(void** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void AssignRmPointerFrom(Record48Bytes06** _Obj, Record48Bytes06** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static Record48Bytes06* ExchangeRmPointerFromVoid(Record48Bytes06** _Val, void** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes06*)result;
    }

    internal unsafe static Record48Bytes06** ReturnRmPointerArgY(Record48Bytes06** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reports A3D_SUCCESS without reading the visitor or the face connector.
    /// </summary>
    internal unsafe static A3DStatus VisitFaceTessData(A3DVisitorTessellation* a, A3DFaceTessDataConnector* sConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Reports A3D_SUCCESS without reading the tessellation connector.
    /// </summary>
    internal unsafe static A3DStatus VisitTessData(A3DVisitorTessellation* a, A3DTessDataConnector* sTessConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Reports A3D_SUCCESS without reading the representation-item connector.
    /// </summary>
    internal unsafe static A3DStatus VisitRiConnector(A3DVisitorTessellation* a, A3DRiConnector* sTessConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Reports A3D_SUCCESS without reading the wire tessellation connector.
    /// </summary>
    internal unsafe static A3DStatus VisitWireTessData(A3DVisitorTessellation* a, A3DWireTessDataConnector* sTessConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// The array base is the address stored in the first 8 bytes of a, and element _Pos lies at
    /// base + _Pos × 8; for example, _Pos 3 gives base + 24. There is no bounds check, so _Pos must
    /// be below the current count.
    /// </summary>
    internal unsafe static A3DPMITextEntry** GetTextEntryAt(Block24_109* a, ulong _Pos)
    {
        return (A3DPMITextEntry**)((long)(_Pos * 8) + *(long*)a);
    }

    /// <summary>
    /// Indexes 4-byte ints from the stored base: _Pos 5 gives base + 20, with no bounds check.
    /// </summary>
    internal unsafe static int* GetIntAt(Block24_120* a, ulong _Pos)
    {
        return (int*)((long)(_Pos * 4) + *(long*)a);
    }

    /// <summary>
    /// The first 8 bytes are read as the block address. Zero means nothing was allocated, so
    /// FreeBlockU is called only with a nonzero address.
    /// </summary>
    internal unsafe static void FreeBufferIfAllocated(AllocatedBuffer* a)
    {
        ulong num = (ulong)(*(long*)a);
        if (num != 0L)
        {
            FreeBlockU(num);
        }
    }

    /// <summary>
    /// Same zero-guarded release as FreeBufferIfAllocated, forwarding to FreeBlockR.
    /// </summary>
    internal unsafe static void FreeBufferR(AllocatedBufferR* a)
    {
        ulong num = (ulong)(*(long*)a);
        if (num != 0L)
        {
            FreeBlockR(num);
        }
    }

    /// <summary>
    /// Same zero-guarded release, forwarding to FreeBlockV.
    /// </summary>
    internal unsafe static void FreeBufferV(AllocatedBufferV* a)
    {
        ulong num = (ulong)(*(long*)a);
        if (num != 0L)
        {
            FreeBlockV(num);
        }
    }

    /// <summary>
    /// Returns the first argument; _Al has no effect on the result.
    /// </summary>
    internal unsafe static UIntBuffer* ReturnKpPointer(UIntBuffer* a, UIntBuffer* _Al)
    {
        return a;
    }

    internal unsafe static VectorRef* ReturnMpPointer(VectorRef* a, VectorRef* _Al)
    {
        return a;
    }

    internal unsafe static AllocatorPointer* ReturnMqPointer(AllocatorPointer* a, AllocatorPointer* _Al)
    {
        return a;
    }

    internal unsafe static UIntBuffer* ReturnKpSelf(UIntBuffer* a)
    {
        return a;
    }

    internal unsafe static UIntBuffer* ReturnKpArg(UIntBuffer* _Arg)
    {
        return _Arg;
    }

    internal unsafe static VectorRef* ReturnMpArg(VectorRef* _Arg)
    {
        return _Arg;
    }

    internal unsafe static AllocatorPointer* ReturnMqArg(AllocatorPointer* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reports A3D_SUCCESS without reading the matrix.
    /// </summary>
    internal unsafe static A3DStatus VisitTransfoMatrix(A3DVisitorTransfo* a, A3DMatrix4x4* matrix)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Reports A3D_SUCCESS without reading the model-file connector.
    /// </summary>
    internal unsafe static A3DStatus VisitTransfoModelFile(A3DVisitorTransfo* a, A3DModelFileConnector* sConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Matrices are laid out 128 bytes apart from the stored base, so _Pos 2 gives base + 256. No
    /// bounds check is made.
    /// </summary>
    internal unsafe static A3DMatrix4x4* GetMatrixAt(Block24_108* a, ulong _Pos)
    {
        return (A3DMatrix4x4*)((long)(_Pos * 128) + *(long*)a);
    }

    /// <summary>
    /// Appending is handled entirely by PushBackMatrix, which receives the vector and the value
    /// pointer unchanged.
    /// </summary>
    internal unsafe static void AppendMatrix(Block24_108* a, A3DMatrix4x4* _Val)
    {
        PushBackMatrix(a, _Val);
    }

    /// <summary>
    /// Clearing is handled entirely by TidyMatrixVector.
    /// </summary>
    internal unsafe static void ClearMatrixVector(Block24_108* a)
    {
        TidyMatrixVector(a);
    }

    internal unsafe static void NoOpMatrixRange(Block24_108* a, A3DMatrix4x4* _First, A3DMatrix4x4* _Last)
    {
    }

    internal unsafe static void NoOpMatrixDeallocate(MatrixAllocator* __unnamed000, A3DMatrix4x4* _Ptr)
    {
    }

    internal unsafe static A3DMatrix4x4* ReturnMatrixArgH(A3DMatrix4x4* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the matrices in [_First, _Last) to _Dest through CopyMatrices, with the vector's own
    /// address reinterpreted as its allocator; the end pointer CopyMatrices returns is discarded
    /// here.
    /// </summary>
    internal unsafe static void CopyMatrixRange2(Block24_108* a, A3DMatrix4x4* _First, A3DMatrix4x4* _Last, A3DMatrix4x4* _Dest)
    {
        CopyMatrices(_First, _Last, _Dest, (MatrixAllocator*)a);
    }

    /// <summary>
    /// Same copy as CopyMatrixRange2, but hands back the pointer CopyMatrices returns.
    /// </summary>
    internal unsafe static A3DMatrix4x4* CopyMatrixRangeResult(Block24_108* a, A3DMatrix4x4* _First, A3DMatrix4x4* _Last, A3DMatrix4x4* _Dest)
    {
        return CopyMatrices(_First, _Last, _Dest, (MatrixAllocator*)a);
    }

    /// <summary>
    /// 144115188075855871 is 2^57 − 1. Multiplied by the 128-byte matrix size it gives 2^64 − 128,
    /// which still fits in 64 bits, while 2^57 would reach 2^64 and wrap.
    /// </summary>
    internal unsafe static ulong MaxMatrixCount(Block24_108* a)
    {
        return 144115188075855871uL;
    }

    internal unsafe static MatrixAllocator* ReturnQuAllocator(MatrixAllocator* a)
    {
        return a;
    }

    /// <summary>
    /// The RangeTag only selects this overload; the copy is the same as CopyMatrixRange2.
    /// </summary>
    internal unsafe static void CopyMatrixRangeTagged(Block24_108* a, A3DMatrix4x4* _First, A3DMatrix4x4* _Last, A3DMatrix4x4* _Dest, RangeTag __unnamed003)
    {
        CopyMatrices(_First, _Last, _Dest, (MatrixAllocator*)a);
    }

    internal unsafe static ulong MaxMatrixCountQu(MatrixAllocator* allocator)
    {
        return 144115188075855871uL;
    }

    internal unsafe static A3DMatrix4x4* ReturnMatrixArgW(A3DMatrix4x4* _Arg)
    {
        return _Arg;
    }

    internal unsafe static A3DMatrix4x4* ReturnMatrixArgY(A3DMatrix4x4* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Entry callback for a B-rep model node; it reports A3D_SUCCESS without reading the connector.
    /// </summary>
    internal unsafe static A3DStatus VisitTreeBrepModel(A3DTreeVisitor* a, A3DRiBrepModelConnector* sConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Exit counterpart of VisitTreeBrepModel; it also reports A3D_SUCCESS.
    /// </summary>
    internal unsafe static A3DStatus VisitTreeBrepModelFinish(A3DTreeVisitor* a, A3DRiBrepModelConnector* sConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Entry callback for a set node; it reports A3D_SUCCESS without reading the connector.
    /// </summary>
    internal unsafe static A3DStatus VisitTreeRiSet(A3DTreeVisitor* a, A3DRiSetConnector* sConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Exit counterpart of VisitTreeRiSet; it reports A3D_SUCCESS.
    /// </summary>
    internal unsafe static A3DStatus VisitTreeRiSetFinish(A3DTreeVisitor* a, A3DRiSetConnector* sConnector)
    {
        return A3DStatus.A3D_SUCCESS;
    }

    /// <summary>
    /// Moves the stored address forward by one 48-byte record, the same stride EntityRefAt uses;
    /// for example, 0x1000 becomes 0x1030. The slot is returned so calls can be chained.
    /// </summary>
    internal unsafe static Block8_18* AdvanceEntityRef(Block8_18* a)
    {
        *(long*)a += 48L;
        return (Block8_18*)a;
    }

    /// <summary>
    /// Reads the element address held in the iterator slot.
    /// </summary>
    internal unsafe static A3DStepEntityRefManager* GetEntityRefPointer(Block8_18* a)
    {
        return (A3DStepEntityRefManager*)(*(long*)a);
    }

    internal unsafe static A3DStepEntityRefManager* ReturnEntityRefArg(A3DStepEntityRefManager* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Nulls the stored address and returns the slot, leaving the iterator pointing at no element.
    /// </summary>
    internal unsafe static Block8_18* ResetEntityRef(Block8_18* a)
    {
        *(long*)a = 0L;
        return (Block8_18*)a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsNotEqualEntityIterator(Block8_05* a, Block8_05* _Right)
    {
        // Two iterators differ exactly when their stored addresses differ; the owning container is
        // not compared.
        return !(*(long*)a == *(long*)_Right);
    }

    /// <summary>
    /// Record _Pos lies at base + _Pos × 48, so _Pos 2 gives base + 96; there is no bounds check.
    /// </summary>
    internal unsafe static A3DStepEntityRefManager* EntityRefAt(Block24_110* a, ulong _Pos)
    {
        return (A3DStepEntityRefManager*)((long)(_Pos * 48) + *(long*)a);
    }

    /// <summary>
    /// Copies the vector's first 8 bytes, the address of element 0 as EntityRefAt reads it, into
    /// iterator b, which yields an iterator at the first record.
    /// </summary>
    internal unsafe static Block8_18* CopyEntityRefIterator(Block24_110* a, Block8_18* b)
    {
        *(long*)b = *(long*)a;
        return (Block8_18*)b;
    }

    /// <summary>
    /// Appending is handled entirely by EmplaceEntityRef.
    /// </summary>
    internal unsafe static void PushBackEntityRef(Block24_110* a, A3DStepEntityRefManager* _Val)
    {
        EmplaceEntityRef(a, _Val);
    }

    /// <summary>
    /// Only the element address is stored; the container pointer is not recorded in the 8-byte
    /// iterator.
    /// </summary>
    internal unsafe static Block8_18* InitEntityRefIterator(Block8_18* a, A3DStepEntityRefManager* _Parg, _Container_base0* _Pvector)
    {
        *(long*)a = (long)_Parg;
        return (Block8_18*)a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEqualEntityIterator(Block8_05* a, Block8_05* _Right)
    {
        return *(long*)a == *(long*)_Right;
    }

    /// <summary>
    /// Same 48-byte step as AdvanceEntityRef, for the other iterator layout.
    /// </summary>
    internal unsafe static Block8_05* AdvanceEntityIterator(Block8_05* a)
    {
        *(long*)a += 48L;
        return (Block8_05*)a;
    }

    internal unsafe static A3DStepEntityRefManager* GetEntityRefFromIterator(Block8_05* a)
    {
        return (A3DStepEntityRefManager*)(*(long*)a);
    }

    /// <summary>
    /// Nulls the stored address, as ResetEntityRef does.
    /// </summary>
    internal unsafe static Block8_05* ResetEntityIterator(Block8_05* a)
    {
        *(long*)a = 0L;
        return (Block8_05*)a;
    }

    internal unsafe static void NoOpEntityRange(Block24_110* a, A3DStepEntityRefManager* _First, A3DStepEntityRefManager* _Last)
    {
    }

    internal unsafe static void NoOpEntityIteratorAssign(Block8_05* a, Block8_05* _Right)
    {
    }

    /// <summary>
    /// Stores only _Parg; _Pvector is not kept.
    /// </summary>
    internal unsafe static Block8_05* InitEntityIterator(Block8_05* a, A3DStepEntityRefManager* _Parg, _Container_base0* _Pvector)
    {
        *(long*)a = (long)_Parg;
        return (Block8_05*)a;
    }

    internal unsafe static Block24_32* ReturnPrPointer(Block24_32* _Val)
    {
        return _Val;
    }

    internal unsafe static A3DStepEntityRefManager* ReturnEntityRefArgU(A3DStepEntityRefManager* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Passes _Ptr and then a to CopyEntityRef, which decides how the record is copied.
    /// </summary>
    internal unsafe static void AssignEntityRef(TreeHeader* __unnamed000, A3DStepEntityRefManager* _Ptr, A3DStepEntityRefManager* a)
    {
        CopyEntityRef(_Ptr, a);
    }

    /// <summary>
    /// Moves the records in [_First, _Last) to _Dest via MoveEntityRefs, with the vector address
    /// reinterpreted as its allocator; the result is discarded.
    /// </summary>
    internal unsafe static void MoveEntityRange(Block24_110* a, A3DStepEntityRefManager* _First, A3DStepEntityRefManager* _Last, A3DStepEntityRefManager* _Dest)
    {
        MoveEntityRefs(_First, _Last, _Dest, (TreeHeader*)a);
    }

    internal unsafe static A3DStepEntityRefManager* MoveEntityRangeResult(Block24_110* a, A3DStepEntityRefManager* _First, A3DStepEntityRefManager* _Last, A3DStepEntityRefManager* _Dest)
    {
        return MoveEntityRefs(_First, _Last, _Dest, (TreeHeader*)a);
    }

    /// <summary>
    /// Same 48-byte limit as AllocateEntityRefs, so a size computed from any count up to it cannot
    /// wrap.
    /// </summary>
    internal unsafe static ulong MaxEntityRefCount(Block24_110* a)
    {
        return 384307168202282325uL;
    }

    /// <summary>
    /// Returns uninitialised storage for _Count 48-byte records, or null when _Count is zero.
    /// </summary>
    internal unsafe static A3DStepEntityRefManager* AllocateEntityRefs(TreeHeader* a, ulong _Count)
    {
        // The limit is checked before multiplying, so _Count × 48 cannot wrap. For example,
        // 384307168202282326 × 48 = 18446744073709551648, which exceeds the 64-bit maximum
        // 18446744073709551615.
        if (_Count > 384307168202282325uL)
        {
            ThrowLengthError();
        }
        ulong num = _Count * 48;
        void* result;
        // Requests of 4096 bytes or more take the AllocateLarge path and smaller nonzero requests
        // use NativeNew. For example, 100 records (4800 bytes) go large, 50 records (2400 bytes)
        // go small, and 0 records yield null with no allocation.
        if (num >= 4096L)
        {
            result = AllocateLarge(num);
        }
        else if (num != 0L)
        {
            result = NativeNew(num);
        }
        else
        {
            result = null;
        }
        return (A3DStepEntityRefManager*)result;
    }

    internal unsafe static TreeHeader* CastToPpPointer(Block24_110* a)
    {
        return (TreeHeader*)a;
    }

    internal unsafe static void MoveEntityRangeTagged(Block24_110* a, A3DStepEntityRefManager* _First, A3DStepEntityRefManager* _Last, A3DStepEntityRefManager* _Dest, RangeTag __unnamed003)
    {
        MoveEntityRefs(_First, _Last, _Dest, (TreeHeader*)a);
    }

    /// <summary>
    /// Reports the same 48-byte limit from the allocator view.
    /// </summary>
    internal unsafe static ulong MaxEntityRefCountPp(TreeHeader* allocator)
    {
        return 384307168202282325uL;
    }

    internal unsafe static TreeHeader* CastPqToPp(TreeHeaderRef* a)
    {
        return (TreeHeader*)a;
    }

    internal unsafe static A3DStepEntityRefManager* ReturnEntityRefPointerR(A3DStepEntityRefManager* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static A3DStepEntityRefManager* ReturnEntityRefPointerS(A3DStepEntityRefManager* _Arg)
    {
        return _Arg;
    }

    internal unsafe static A3DStepEntityRefManager* ReturnEntityRefPointerU(A3DStepEntityRefManager* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Passes _Ptr and a to ConstructEntityRef, which builds the record at _Ptr.
    /// </summary>
    internal unsafe static void AssignEntityRefFromPointer(TreeHeader* __unnamed000, A3DStepEntityRefManager* _Ptr, A3DStepEntityRefManager* a)
    {
        ConstructEntityRef(_Ptr, a);
    }

    internal unsafe static CopyContext* ReturnCvPointer(CopyContext* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void NoOpContainerBase(_Container_base0* a, _Container_base0* other)
    {
    }

    internal unsafe static void NoOpWalkContext(PRCWalkContext* a)
    {
    }

    /// <summary>
    /// The same address is passed as both the node list and the allocator, since both views start
    /// at the container's address.
    /// </summary>
    internal unsafe static void ClearTreeNodes(Block16_52* a)
    {
        EraseTreeNodes((Record16Bytes48*)a, (TreeNodeAllocator*)a);
    }

    /// <summary>
    /// A node's value starts 28 bytes into the node, so a node at 0x2000 yields 0x201C.
    /// </summary>
    internal unsafe static Block8_67* GetTreeNodeValue(Record8Bytes01* a)
    {
        return (Block8_67*)(*(long*)a + 28);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsNotEqualTreeIterator(TreeIterator* a, TreeIterator* _Right)
    {
        // Iterators differ exactly when they hold different node addresses.
        return !(*(long*)a == *(long*)_Right);
    }

    /// <summary>
    /// FindEntityTypeNode performs the lookup, and the node address it returns is written into b,
    /// which then serves as the resulting iterator.
    /// </summary>
    internal unsafe static Record8Bytes01* FindTreeNodeByKey(EntityTypeTree* a, Record8Bytes01* b, A3DEEntityType* _Keyval)
    {
        *(long*)b = (long)FindEntityTypeNode(a, _Keyval);
        return (Record8Bytes01*)b;
    }

    /// <summary>
    /// Copies the tree's first 8 bytes, the head node that AssignTreeRoot stores, into b.
    /// </summary>
    internal unsafe static Record8Bytes01* CopyTreeIterator(EntityTypeTree* a, Record8Bytes01* b)
    {
        *(long*)b = *(long*)a;
        return (Record8Bytes01*)b;
    }

    /// <summary>
    /// Same erase as ClearTreeNodes, with the tree viewed as both node list and allocator.
    /// </summary>
    internal unsafe static void ClearTreeMap(EntityTypeTree* a)
    {
        EraseTreeNodes((Record16Bytes48*)a, (TreeNodeAllocator*)a);
    }

    /// <summary>
    /// Indexes 4-byte unsigned values from the stored base: _Pos 10 gives base + 40, with no bounds
    /// check.
    /// </summary>
    internal unsafe static uint* GetUintAtPosition(Block24_123* a, ulong _Pos)
    {
        return (uint*)((long)(_Pos * 4) + *(long*)a);
    }

    /// <summary>
    /// Release of the storage is handled entirely by TidyUintBuffer.
    /// </summary>
    internal unsafe static void ReleaseUintBuffer(Block24_123* a)
    {
        TidyUintBuffer(a);
    }

    internal unsafe static Block8_67* ReturnTreeNodePointer(Block8_67* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Same 28-byte value offset as GetTreeNodeValue.
    /// </summary>
    internal unsafe static Block8_67* GetTreeNodeValueAlt(Record8Bytes01* a)
    {
        return (Block8_67*)(*(long*)a + 28);
    }

    /// <summary>
    /// Only the node address is stored; _Plist is not kept.
    /// </summary>
    internal unsafe static Record8Bytes01* InitTreeIterator(Record8Bytes01* a, Record40Bytes01* _Pnode, Record16Bytes48* _Plist)
    {
        *(long*)a = (long)_Pnode;
        return (Record8Bytes01*)a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEqualTreeIterator(TreeIterator* a, TreeIterator* _Right)
    {
        return *(long*)a == *(long*)_Right;
    }

    internal unsafe static Record16Bytes48* CastToTreeHead(EntityTypeTree* a)
    {
        return (Record16Bytes48*)a;
    }

    internal unsafe static TreeNodeAllocator* CastToTreeHeadAlt(EntityTypeTree* a)
    {
        return (TreeNodeAllocator*)a;
    }

    /// <summary>
    /// Same 28-byte offset into the node the iterator holds.
    /// </summary>
    internal unsafe static Block8_67* GetTreeIteratorValue(TreeIterator* a)
    {
        return (Block8_67*)(*(long*)a + 28);
    }

    internal unsafe static TreeIterator* InitTreeIteratorAlt(TreeIterator* a, Record40Bytes01* _Pnode, Record16Bytes48* _Plist)
    {
        *(long*)a = (long)_Pnode;
        return (TreeIterator*)a;
    }

    internal unsafe static TreeNodeAllocator* CastToTreeNodeAlloc(TreeAllocHolder* a)
    {
        return (TreeNodeAllocator*)a;
    }

    /// <summary>
    /// Gets a head node from BuyHeadNode, using the tree's own address as the allocator, and stores
    /// it in the first 8 bytes. Whatever address that slot held before is overwritten and not
    /// freed.
    /// </summary>
    internal unsafe static void AssignTreeRoot(EntityTypeTree* a)
    {
        *(long*)a = (long)BuyHeadNode((TreeNodeAllocator*)a);
    }

    internal unsafe static UIntAllocator* CastToTreeAllocator(Block24_123* a)
    {
        return (UIntAllocator*)a;
    }

    internal unsafe static void NoOpUintRange(Block24_123* a, uint* _First, uint* _Last)
    {
    }

    /// <summary>
    /// Stores only _Pnode, as the other tree-iterator initialisers do.
    /// </summary>
    internal unsafe static Record8Bytes15* InitTreeIteratorThird(Record8Bytes15* a, Record40Bytes01* _Pnode, Record16Bytes48* _Plist)
    {
        *(long*)a = (long)_Pnode;
        return (Record8Bytes15*)a;
    }

    internal unsafe static UIntAllocator* CastToTreeAllocatorAlt(UIntAllocatorHolder* a)
    {
        return (UIntAllocator*)a;
    }

    internal unsafe static Block8_67* ReturnTreeNodeArg(Block8_67* _Val)
    {
        return _Val;
    }

    internal unsafe static Record16Bytes48* ReturnTreeListPointer(Record16Bytes48* _Val)
    {
        return _Val;
    }

    internal unsafe static void NoOpUintRangeAlloc(uint* _First, uint* _Last, UIntAllocator* _Al)
    {
    }

    /// <summary>
    /// Clearing is handled by ClearBuffer, reached by reinterpreting the record's address.
    /// </summary>
    internal unsafe static void ClearUrBuffer(Record16Bytes18* a)
    {
        ClearBuffer((ClearableBuffer*)a);
    }

    internal unsafe static Record16Bytes48* CastToTreeListPointer(EntityTypeTree* a)
    {
        return (Record16Bytes48*)a;
    }

    /// <summary>
    /// Returns uninitialised storage for _Count 40-byte nodes, or null when _Count is zero. The
    /// limit 461168601842738790 × 40 = 18446744073709551600 keeps the size within 64 bits. For
    /// example, 103 nodes (4120 bytes) take the AllocateLarge path and 102 nodes (4080 bytes) use
    /// NativeNew.
    /// </summary>
    internal unsafe static Record40Bytes01* AllocateTreeNodes(TreeNodeAllocator* a, ulong _Count)
    {
        if (_Count > 461168601842738790uL)
        {
            ThrowLengthError();
        }
        ulong num = _Count * 40;
        void* result;
        if (num >= 4096L)
        {
            result = AllocateLarge(num);
        }
        else if (num != 0L)
        {
            result = NativeNew(num);
        }
        else
        {
            result = null;
        }
        return (Record40Bytes01*)result;
    }

    internal unsafe static void NoOpUintRangeB(Block24_123* a, uint* _First, uint* _Last)
    {
    }

    internal unsafe static UIntAllocator* ReturnUmPointer(UIntAllocator* a)
    {
        return a;
    }

    internal unsafe static void ClearUuBuffer(Record16Bytes33* a)
    {
        ClearBuffer((ClearableBuffer*)a);
    }

    /// <summary>
    /// The same 40-byte-node limit that AllocateTreeNodes enforces.
    /// </summary>
    internal unsafe static ulong MaxTreeNodeCount(EntityTypeTree* a)
    {
        return 461168601842738790uL;
    }

    internal unsafe static TreeNodeAllocator* CastToTreeAllocatorNvl(EntityTypeTree* a)
    {
        return (TreeNodeAllocator*)a;
    }

    internal unsafe static ulong MaxTreeNodeCountAlloc(TreeNodeAllocator* allocator)
    {
        return 461168601842738790uL;
    }

    internal unsafe static TreeNodeAllocator* CastToTreeAllocatorNvm(TreeAllocHolder* a)
    {
        return (TreeNodeAllocator*)a;
    }

    internal unsafe static A3DEEntityType* ReturnEntityTypePointer(A3DEEntityType* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the key's address, not its value, so b must stay valid while the slot is used.
    /// </summary>
    internal unsafe static Block8_103* AssignEntityTypeTuple(Block8_103* a, A3DEEntityType* b)
    {
        *(long*)a = (long)b;
        return (Block8_103*)a;
    }

    /// <summary>
    /// Releases one 40-byte node with delete and an explicit size matching AllocateTreeNodes.
    /// </summary>
    internal unsafe static void DeallocateTreeNode(TreeNodeAllocator* _Al, Record40Bytes01* _Ptr)
    {
        delete(_Ptr, 40uL);
    }

    internal unsafe static EntityTypeLess* ReturnUkPointer(EntityTypeLess* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// A plain 64-bit copy of a node pointer; the previous target of _Obj is not freed.
    /// </summary>
    internal unsafe static void AssignTreeNodePointer(Record40Bytes01** _Obj, Record40Bytes01** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static void NoOpTreeNodePointer(Record40Bytes01** _Obj)
    {
    }

    internal unsafe static void NoOpTreeNodeDeallocate(TreeNodeAllocator* __unnamed000, Block8_67* _Ptr)
    {
    }

    /// <summary>
    /// Swap-and-return: the old node pointer is read first, the slot takes the value from _New_val,
    /// and the old pointer is returned.
    /// </summary>
    internal unsafe static Record40Bytes01* ExchangeTreeNodePointer(Record40Bytes01** _Val, void** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record40Bytes01*)result;
    }

    internal unsafe static Record16Bytes48* ReturnUiPointer(Record16Bytes48* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Gives the byte size for _Count 40-byte nodes after the same overflow check; for example, 3
    /// gives 120.
    /// </summary>
    internal static ulong TreeNodeAllocationSize(ulong _Count)
    {
        if (_Count > 461168601842738790uL)
        {
            ThrowLengthError();
        }
        return _Count * 40;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsLessThanEntityType(EntityTypeLess* a, A3DEEntityType* _Left, A3DEEntityType* _Right)
    {
        // Keys are compared as signed 32-bit values, so 5 < 7 is true and 7 < 7 is false, which
        // keeps the ordering strict.
        return *(int*)_Left < *(int*)_Right;
    }

    internal unsafe static EntityTypeLess* CastToUkPointer(EntityTypeTree* a)
    {
        return (EntityTypeLess*)a;
    }

    internal unsafe static TreeNodeAllocator* ReturnUjPointer(TreeNodeAllocator* a)
    {
        return a;
    }

    /// <summary>
    /// 4611686018427387903 is 2^62 − 1, and multiplied by 4 it gives 2^64 − 4, the largest count
    /// that keeps a 4-byte-element size within 64 bits.
    /// </summary>
    internal unsafe static ulong MaxUintCount(Block24_123* a)
    {
        return 4611686018427387903uL;
    }

    /// <summary>
    /// Same allocation routing as AllocateEntityRefs for 4-byte elements. 1024 values make exactly
    /// 4096 bytes and so take the AllocateLarge path, while 1023 values (4092 bytes) use NativeNew.
    /// </summary>
    internal unsafe static uint* AllocateUints(UIntAllocator* a, ulong _Count)
    {
        if (_Count > 4611686018427387903uL)
        {
            ThrowLengthError();
        }
        ulong num = _Count * 4;
        void* result;
        if (num >= 4096L)
        {
            result = AllocateLarge(num);
        }
        else if (num != 0L)
        {
            result = NativeNew(num);
        }
        else
        {
            result = null;
        }
        return (uint*)result;
    }

    internal unsafe static EntityTypeLess* CastToUkFromUq(EntityTypeLessHolder* a)
    {
        return (EntityTypeLess*)a;
    }

    internal unsafe static UIntAllocator* CastToUmFromUf(Block24_123* a)
    {
        return (UIntAllocator*)a;
    }

    internal unsafe static ulong MaxUmCount(UIntAllocator* allocator)
    {
        return 4611686018427387903uL;
    }

    internal unsafe static UIntAllocator* CastToUmFromUo(UIntAllocatorHolder* a)
    {
        return (UIntAllocator*)a;
    }

    /// <summary>
    /// Reinterprets the node's value pointer as a key pointer, so the entity-type key is read from
    /// the start of the value region.
    /// </summary>
    internal unsafe static A3DEEntityType* CastToEntityTypePointer(Block8_67* _Val)
    {
        return (A3DEEntityType*)(void*)_Val;
    }

    internal unsafe static Record40Bytes01** ReturnUhPointerArg(Record40Bytes01** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the address _This_arg in the slot, as AssignEntityTypeTuple does.
    /// </summary>
    internal unsafe static Block8_103* AssignEntityTypeThis(Block8_103* a, A3DEEntityType* _This_arg)
    {
        *(long*)a = (long)_This_arg;
        return (Block8_103*)a;
    }

    internal unsafe static Block8_103* ReturnUxPointer(Block8_103* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void AssignTreeNodeAlt(Record40Bytes01** _Obj, Record40Bytes01** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static Record40Bytes01** ReturnUhPointerC(Record40Bytes01** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same swap-and-return as ExchangeTreeNodePointer, with the new value taken from a typed slot.
    /// </summary>
    internal unsafe static Record40Bytes01* ExchangeTreeNodeValue(Record40Bytes01** _Val, Record40Bytes01** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record40Bytes01*)result;
    }

    /// <summary>
    /// Same 40-byte release as DeallocateTreeNode.
    /// </summary>
    internal unsafe static void DeallocateTreeNodeAlt(TreeNodeAllocator* _Al, Record40Bytes01* _Ptr)
    {
        delete(_Ptr, 40uL);
    }

    internal unsafe static Record40Bytes01** ReturnUhPointerF(Record40Bytes01** _Val)
    {
        return _Val;
    }

    internal unsafe static uint* ReturnUintPointer(uint* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// The _Exact_args_t tag only selects this overload; the slot receives the address _This_arg.
    /// </summary>
    internal unsafe static Block8_103* AssignEntityTypeExact(Block8_103* a, _Exact_args_t __unnamed000, A3DEEntityType* _This_arg)
    {
        *(long*)a = (long)_This_arg;
        return (Block8_103*)a;
    }

    internal unsafe static Record40Bytes01** ReturnUhPointerM(Record40Bytes01** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the key's address into an 8-byte record, as the tuple helpers above do.
    /// </summary>
    internal unsafe static Record8Bytes32* AssignEntityTypeVa(Record8Bytes32* a, A3DEEntityType* _Arg)
    {
        *(long*)a = (long)_Arg;
        return (Record8Bytes32*)a;
    }

    internal unsafe static Block8_103* ReturnUxPointerQ(Block8_103* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads back the address stored by the AssignEntityType helpers.
    /// </summary>
    internal unsafe static A3DEEntityType* GetEntityTypeFromTuple(Block8_103* _Tuple)
    {
        return (A3DEEntityType*)(*(long*)_Tuple);
    }

    /// <summary>
    /// Node release is handled by FreeVnNodes, with the block's address serving as both node list
    /// and allocator.
    /// </summary>
    internal unsafe static void ClearVkTree(Block16_62* a)
    {
        FreeVnNodes((Record16Bytes58*)a, (VnAllocator*)a);
    }

    /// <summary>
    /// Same release as ClearVkTree, for the tree layout.
    /// </summary>
    internal unsafe static void ClearVlTree(VnTree* a)
    {
        FreeVnNodes((Record16Bytes58*)a, (VnAllocator*)a);
    }

    internal unsafe static void NoOpVmRange(Record16Bytes58* a, Record48Bytes03* _Ptr)
    {
    }

    internal unsafe static Record16Bytes58* CastToVmFromVl(VnTree* a)
    {
        return (Record16Bytes58*)a;
    }

    internal unsafe static VnAllocator* CastToVoFromVl(VnTree* a)
    {
        return (VnAllocator*)a;
    }

    internal unsafe static VnAllocator* CastToVoFromVp(VnAllocatorHolder* a)
    {
        return (VnAllocator*)a;
    }

    /// <summary>
    /// Allocates a fresh head with BuyVnHead and stores it in the tree's first 8 bytes, overwriting
    /// the old address without freeing it.
    /// </summary>
    internal unsafe static void ResetVlHead(VnTree* a)
    {
        *(long*)a = (long)BuyVnHead((VnAllocator*)a);
    }

    internal unsafe static Record16Bytes58* ReturnVmPointer(Record16Bytes58* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Clearing is handled by ClearBufferV, reached by reinterpreting the record's address.
    /// </summary>
    internal unsafe static void ClearVsBuffer(Record16Bytes28* a)
    {
        ClearBufferV((ClearableBufferV*)a);
    }

    /// <summary>
    /// Same routing for 48-byte blocks: 85 blocks (4080 bytes) use NativeNew, 86 blocks (4128
    /// bytes) take the AllocateLarge path, and zero blocks return null.
    /// </summary>
    internal unsafe static Record48Bytes03* AllocateVnBlocks(VnAllocator* a, ulong _Count)
    {
        if (_Count > 384307168202282325uL)
        {
            ThrowLengthError();
        }
        ulong num = _Count * 48;
        void* result;
        if (num >= 4096L)
        {
            result = AllocateLarge(num);
        }
        else if (num != 0L)
        {
            result = NativeNew(num);
        }
        else
        {
            result = null;
        }
        return (Record48Bytes03*)result;
    }

    internal unsafe static void ClearVuBuffer(Record16Bytes43* a)
    {
        ClearBufferV((ClearableBufferV*)a);
    }

    /// <summary>
    /// Same 48-byte limit as AllocateVnBlocks.
    /// </summary>
    internal unsafe static ulong MaxVoCount(VnTree* a)
    {
        return 384307168202282325uL;
    }

    internal unsafe static VnAllocator* CastToVoFromVlAlt(VnTree* a)
    {
        return (VnAllocator*)a;
    }

    internal unsafe static ulong MaxVoCountAlt(VnAllocator* allocator)
    {
        return 384307168202282325uL;
    }

    internal unsafe static VnAllocator* CastToVoFromVpAlt(VnAllocatorHolder* a)
    {
        return (VnAllocator*)a;
    }

    /// <summary>
    /// Swap-and-return for these 48-byte node pointers, reading the old value before writing the
    /// new one.
    /// </summary>
    internal unsafe static Record48Bytes03* ExchangeVnPointer(Record48Bytes03** _Val, Record48Bytes03** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes03*)result;
    }

    /// <summary>
    /// Releases one 48-byte node; this size matches the element size in AllocateVnBlocks.
    /// </summary>
    internal unsafe static void DeallocateVnNode(VnAllocator* _Al, Record48Bytes03* _Ptr)
    {
        delete(_Ptr, 48uL);
    }

    internal unsafe static void DeallocateVnNodeAlt(VnAllocator* _Al, Record48Bytes03* _Ptr)
    {
        delete(_Ptr, 48uL);
    }

    /// <summary>
    /// A plain pointer copy; the previous target of _Obj is left alone.
    /// </summary>
    internal unsafe static void AssignVnPointer(Record48Bytes03** _Obj, Record48Bytes03** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static void NoOpVnPointer(Record48Bytes03** _Obj)
    {
    }

    internal unsafe static Block16_95* ReturnVxPointer(Block16_95* _Val)
    {
        return _Val;
    }

    internal unsafe static void NoOpVxDeallocate(VnAllocator* __unnamed000, Block16_95* _Ptr)
    {
    }

    /// <summary>
    /// Same swap as ExchangeVnPointer, with the new value read from an untyped slot.
    /// </summary>
    internal unsafe static Record48Bytes03* ExchangeVnFromVoid(Record48Bytes03** _Val, void** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes03*)result;
    }

    internal unsafe static Record16Bytes58* CastToVmFromVlAlt(VnTree* a)
    {
        return (Record16Bytes58*)a;
    }

    /// <summary>
    /// Reinterprets the tree's address as a cursor at the same location.
    /// </summary>
    internal unsafe static NodeCursor* CastToCxFromVl(VnTree* a)
    {
        return (NodeCursor*)a;
    }

    internal unsafe static VnAllocator* ReturnVoPointer(VnAllocator* a)
    {
        return a;
    }

    internal unsafe static NodeCursor* CastToCxFromVr(VnCursorHolder* a)
    {
        return (NodeCursor*)a;
    }

    internal unsafe static void** CastVxToVoidPointers(Block16_95* _Val)
    {
        return (void**)_Val;
    }

    internal unsafe static Record48Bytes03** ReturnVnPointerArgU(Record48Bytes03** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void AssignVnPointerAlt(Record48Bytes03** _Obj, Record48Bytes03** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal unsafe static Record48Bytes03** ReturnVnPointerArgX(Record48Bytes03** _Arg)
    {
        return _Arg;
    }

    internal unsafe static Record48Bytes03** ReturnVnPointerVal(Record48Bytes03** _Val)
    {
        return _Val;
    }

    internal unsafe static Record16Bytes58* ReturnVmPointerVal(Record16Bytes58* _Val)
    {
        return _Val;
    }

    internal unsafe static Record48Bytes03** ReturnVnPointerArgCb(Record48Bytes03** _Arg)
    {
        return _Arg;
    }

    internal unsafe static Block24_124* ReturnAnPointer(Block24_124* _Val)
    {
        return _Val;
    }

    internal unsafe static void NoOpCvPair(CopyContext* _Left, CopyContext* _Right)
    {
    }

    /// <summary>
    /// Passes a default forward_iterator_tag to AssignRange along with the range. The tag carries
    /// no data, and its type is the only information it adds to the call.
    /// </summary>
    internal unsafe static void ForwardIterateAn(Block24_124* a, void** _First, void** _Last)
    {
        forward_iterator_tag _It_category = default(forward_iterator_tag);
        AssignRange(a, _First, _Last, _It_category);
    }

    internal unsafe static void NoOpVoidRange(void*** _First, void*** _Last)
    {
    }

    /// <summary>
    /// Passes the pointer-slot address through unchanged.
    /// </summary>
    internal unsafe static void** ReturnVoidPointerPtr(void** _Ptr)
    {
        return _Ptr;
    }
}
