/*
 * Helpers that treat cursors, iterators and list heads as raw 8-byte slots holding a node or
 * element address, read and written through long casts rather than typed fields. Cursor helpers
 * copy that slot between records, compare two slots, step a cursor by a signed count through
 * RetreatCursor and StepCursor, and find the data 32 bytes into a 40-byte node. AllocateNodes
 * sizes node arrays at 40 bytes each, under the overflow bound that GetMaxSize and
 * GetMaxAllocatorSize report. DeallocateNode and DestroyNode release single nodes. A parallel set
 * of helpers does the same slot copying and comparison for A3DEEntityType element cursors, and the
 * NoOp helpers have empty bodies.
 */
using App.NativeLayouts;
internal partial class Module1
{
    /// <summary>
    /// The same address is passed as both list head and allocator.
    /// </summary>
    internal static unsafe void ResetListHead(Block16_102* a) => InitializeListHead((Record16Bytes63*)a, (Allocator*)a);
    /// <summary>
    /// Copies the first 8 bytes of a into b, so the iterator holds the same address as the proxy.
    /// It returns b so that calls can be chained.
    /// </summary>
    internal static unsafe ListIterator* CopyIteratorFrom(ListProxy2* a, ListIterator* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }
    /// <summary>
    /// This has the same body as ResetListHead. The proxy is passed both as the list head and as
    /// its own allocator.
    /// </summary>
    internal static unsafe void ResetListProxy(ListProxy2* a) => InitializeListHead((Record16Bytes63*)a, (Allocator*)a);
    /// <summary>
    /// The ternary maps equality to 1 and then tests for 0, so the result is the negation of
    /// PointersEqual.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PointersDiffer(Block8_15* a, Block8_15* _Right) => (*(long*)a == *(long*)_Right ? 1 : 0) == 0;
    /// <summary>
    /// Only the node address is stored. _Plist is not read, so the iterator keeps no link back to
    /// its list.
    /// </summary>
    internal static unsafe ListIterator* MakeIterator(ListIterator* a, Record40Bytes02* _Pnode, Record16Bytes63* _Plist)
    {
        *(long*)a = (long)_Pnode;
        return a;
    }
    internal static unsafe Record16Bytes63* AsListHead(ListProxy2* a) => (Record16Bytes63*)a;
    internal static unsafe Allocator* AsAllocator(ListProxy2* a) => (Allocator*)a;
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PointersEqual(Block8_15* a, Block8_15* _Right) => *(long*)a == *(long*)_Right;
    /// <summary>
    /// This works like MakeIterator, but for the Record8Bytes29 cursor type that AdvanceCursor and
    /// GetDataStart operate on.
    /// </summary>
    internal static unsafe Record8Bytes29* MakeCursor(Record8Bytes29* a, Record40Bytes02* _Pnode, Record16Bytes63* _Plist)
    {
        *(long*)a = (long)_Pnode;
        return a;
    }
    internal static unsafe Allocator* AsAllocatorFromProxy(AllocatorProxy* a) => (Allocator*)a;
    /// <summary>
    /// Reads the cursor's 8-byte slot as an element address. DerefPointer performs the same read.
    /// </summary>
    internal static unsafe void** GetElementPointer(Block8_28* _It) => (void**)*(long*)_It;
    internal static unsafe Record8Bytes29* AssignCursor(Record8Bytes29* a, ListIterator* _It)
    {
        *(long*)a = *(long*)_It;
        return a;
    }
    internal static unsafe Record16Bytes63* IdentityListHead(Record16Bytes63* _Val) => _Val;
    /// <summary>
    /// The copy runs in the opposite direction to AssignCursor, from iterator to cursor, and b is
    /// returned.
    /// </summary>
    internal static unsafe Record8Bytes29* CopyToCursor(ListIterator* a, Record8Bytes29* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }
    internal static unsafe void** DerefPointer(Block8_28* a) => (void**)*(long*)a;
    /// <summary>
    /// Writes into b the address that lies _Offset 8-byte elements past the start held in a. For
    /// example, a start of 0x2000 with _Offset 3 gives 0x2018. The multiply and add are unchecked.
    /// </summary>
    internal static unsafe Block8_28* OffsetElementPointer(Block24_124* a, Block8_28* b, ulong _Offset)
    {
        *(long*)b = (long)_Offset * 8L + *(long*)a;
        return b;
    }
    /// <summary>
    /// The proxy serves as its own allocator. The new sentinel's address is written into its first
    /// 8 bytes.
    /// </summary>
    internal static unsafe void SetListSentinel(ListProxy2* a) => *(long*)a = (long)AllocateSentinelNode((Allocator*)a);
    /// <summary>
    /// These bodies are empty, so nothing in either range is touched.
    /// </summary>
    internal static unsafe void NoOpElementRange(Block8_28* _First, Block8_28* _Last) {}
    internal static unsafe void NoOpIteratorRange(ListIterator* _First, ListIterator* _Last) {}
    /// <summary>
    /// Copies the address held at _UIt into the slot of _It.
    /// </summary>
    internal static unsafe void AssignElementPointer(Block8_28* _It, void*** _UIt) => *(long*)_It = *(long*)_UIt;
    internal static unsafe void DeallocateNode(Allocator* _Al, Record40Bytes02* _Ptr)
    {
        // Frees exactly 40 bytes, the size of one node from AllocateNodes. It only matches a
        // single-node allocation, not a larger array.
        delete((void*)_Ptr, 40UL);
    }
    internal static unsafe Record40Bytes02* AllocateNodes(Allocator* a, ulong _Count)
    {
        // 461168601842738790 is the largest count whose product with 40 still fits in a ulong
        // (461168601842738790 * 40 = 18446744073709551600), so the multiply below cannot wrap.
        if (_Count > 461168601842738790UL) {
            ThrowBadArrayLength();
        }
        // For example, _Count 3 gives 120 bytes, which takes the small path. _Count 103 gives 4120
        // bytes and goes through AllocateAligned, while 102 gives 4080 bytes and stays on the
        // small path.
        ulong num = _Count * 40UL;
        void* obj;
        // Requests of 4096 bytes or more go through the aligned allocator. A zero count yields
        // null rather than a zero-byte block.
        if (num >= 4096UL)
        {
            obj = AllocateAligned(num);
        }
        else
        {
            obj = num == 0UL ? null : NativeNew(num);
        }
        return (Record40Bytes02*)obj;
    }
    internal static unsafe void SetRawPointer(Block8_15* a, void** _It) => *(long*)a = (long)_It;
    /// <summary>
    /// The list itself is passed as the copy context, so a must be usable as a CopyContext. The two
    /// cursors are passed by value, so the caller's copies do not move.
    /// </summary>
    internal static unsafe void** CopyRangeTo(Block24_124* a, Record8Bytes29 _First, Record8Bytes29 _Last, void** _Dest) => CopyRange(_First, _Last, _Dest, (CopyContext*)a);
    internal static unsafe Record40Bytes02* ExchangeNodePointer(Record40Bytes02** _Val, Record40Bytes02** _New_val)
    {
        // Returns the previous pointer after the slot takes the new one.
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record40Bytes02*)result;
    }
    internal static unsafe void DestroyNode(Allocator* _Al, Record40Bytes02* _Ptr)
    {
        // Same 40-byte release as DeallocateNode. The allocator argument is not used.
        delete((void*)_Ptr, 40UL);
    }
    /// <summary>
    /// The body is empty, so the slot keeps its pointer.
    /// </summary>
    internal static unsafe void ReleaseNodeSlot(Record40Bytes02** _Obj) {}
    internal static unsafe void AssignNodePointer(Record40Bytes02** _Obj, Record40Bytes02** a) => *(long*)_Obj = *(long*)a;
    /// <summary>
    /// Hands the record to ReleaseStorage as a StorageBase. ClearStorageFromUnit does the same for
    /// Record16Bytes47.
    /// </summary>
    internal static unsafe void ClearStorage(Record16Bytes32* a) => ReleaseStorage((StorageBase*)a);
    internal static unsafe void** IdentityVoidPointer(void** _Val) => _Val;
    /// <summary>
    /// This is the negation of PointersMatch on the same two cursors.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CursorsDiffer(Record8Bytes29* a, Record8Bytes29* _Right) => (*(long*)a == *(long*)_Right ? 1 : 0) == 0;
    /// <summary>
    /// Yields the address 32 bytes into the 40-byte node the cursor holds. For example, a node at
    /// 0x1000 gives 0x1020.
    /// </summary>
    internal static unsafe void** GetDataStart(Record8Bytes29* a) => (void**)(*(long*)a + 32L);
    internal static unsafe Allocator* IdentityAllocator(Allocator* a) => a;
    internal static unsafe void ClearStorageFromUnit(Record16Bytes47* a) => ReleaseStorage((StorageBase*)a);
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PointersMatch(Record8Bytes29* a, Record8Bytes29* _Right) => *(long*)a == *(long*)_Right;
    /// <summary>
    /// The same limit AllocateNodes enforces, so a size check here matches the allocation check.
    /// </summary>
    internal static unsafe ulong GetMaxSize(ListProxy2* a) => 461168601842738790UL;
    internal static unsafe Allocator* AsAllocatorHandle(ListProxy2* a) => (Allocator*)a;
    /// <summary>
    /// Reports the same bound as GetMaxSize, but takes the allocator rather than the list.
    /// </summary>
    internal static unsafe ulong GetMaxAllocatorSize(Allocator* A_0) => 461168601842738790UL;
    internal static unsafe Allocator* AsAllocatorProxy(AllocatorProxy* a) => (Allocator*)a;
    internal static unsafe void NoOpCursorRange(Record8Bytes29* _First, Record8Bytes29* _Last) {}
    internal static unsafe Record8Bytes29* IdentityCursor(Record8Bytes29* _It) => _It;
    /// <summary>
    /// A negative offset retreats one step at a time and sets _Off to zero, so the forward loop is
    /// then skipped. A zero offset moves nothing.
    /// </summary>
    internal static unsafe void AdvanceCursor(Record8Bytes29* _Where, long _Off)
    {
        // The offset is signed: a negative value steps back and a positive value steps forward.
        if (_Off < 0L)
        {
            // For example, _Off = -3 gives num = 3, three retreats, and _Off becomes 0.
            ulong num = (ulong)(-_Off);
            // Because num equals -_Off, the sum is zero. For long.MinValue the negation stays
            // long.MinValue, num becomes 2^63, and the unchecked sum still wraps to 0.
            _Off = (long)num + _Off;
            // The do-while body runs before the test, and num is at least 1 on entry, so at least
            // one retreat happens.
            do
            {
                RetreatCursor(_Where);
                num -= 1UL;
            }
            while (num > 0UL);
        }
        if (0L < _Off)
        {
            // This branch is reached only when _Off is at least 1, so the first step always runs.
            do
            {
                StepCursor(_Where);
                _Off--;
            }
            while (_Off > 0L);
        }
    }
    internal static unsafe void** IdentityVoidRef(void** _Val) => _Val;
    internal static unsafe void NoOpStorageAssign(Allocator* __unnamed000, void** _Ptr) {}
    internal static unsafe Record40Bytes02** IdentityNodeRef(Record40Bytes02** _Val) => _Val;
    internal static unsafe Record40Bytes02** IdentityNodeArg(Record40Bytes02** _Arg) => _Arg;
    /// <summary>
    /// This is the same swap as ExchangeNodePointer, except the new value is read from a void**
    /// slot.
    /// </summary>
    internal static unsafe Record40Bytes02* ExchangeNodeRef(Record40Bytes02** _Val, void** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record40Bytes02*)result;
    }
    internal static unsafe void NoOpWrapper(Block24_02* a) {}
    internal static unsafe Record16Bytes63* AsListHeadHandle(ListProxy2* a) => (Record16Bytes63*)a;
    internal static unsafe NodeCursor* AsSequence(ListProxy2* a) => (NodeCursor*)a;
    internal static unsafe void** IdentityValueRef(void** _Val) => _Val;
    internal static unsafe NodeCursor* AsSequenceFromContainer(ContainerProxy* a) => (NodeCursor*)a;
    /// <summary>
    /// The allocator argument is not read. The 8-byte value at a is stored at _Ptr.
    /// </summary>
    internal static unsafe void AssignPointerValue(Allocator* __unnamed000, void** _Ptr, void** a) => *(long*)_Ptr = *(long*)a;
    internal static unsafe void AssignNodeRef(Record40Bytes02** _Obj, Record40Bytes02** a) => *(long*)_Obj = *(long*)a;
    internal static unsafe Record16Bytes63* IdentityListValue(Record16Bytes63* _Val) => _Val;
    internal static unsafe Record40Bytes02** IdentityNodeArgRef(Record40Bytes02** _Arg) => _Arg;
    /// <summary>
    /// Always null, whatever the iterator holds.
    /// </summary>
    internal static unsafe _Container_base0* NullContainerBase(_Iterator_base0* a) => null;
    /// <summary>
    /// Compares the two entity iterators by their stored 8-byte addresses only.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EntityIteratorsEqual(Block8_12* a, Block8_12* _Right) => *(long*)a == *(long*)_Right;
    /// <summary>
    /// Forwards both arguments unchanged to AppendMatrix.
    /// </summary>
    internal static unsafe void AssignMatrices(Block24_108* a, A3DMatrix4x4* _Val) => AppendMatrix(a, _Val);
    /// <summary>
    /// Copies the first 8 bytes of a into the cursor b, then returns b.
    /// </summary>
    internal static unsafe Block8_25* CopyEntityCursor(Block24_119* a, Block8_25* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }
    /// <summary>
    /// _Pvector is not read, so only the entity address is kept.
    /// </summary>
    internal static unsafe Block8_25* MakeEntityCursor(Block8_25* a, A3DEEntityType* _Parg, _Container_base0* _Pvector)
    {
        *(long*)a = (long)_Parg;
        return a;
    }
    internal static unsafe void NoOpEntityRange(Block8_12* a, Block8_12* _Right) {}
    /// <summary>
    /// This does the same as MakeEntityCursor, but for the Block8_12 iterator type, and _Pvector is
    /// likewise ignored.
    /// </summary>
    internal static unsafe Block8_12* MakeEntityIterator(Block8_12* a, A3DEEntityType* _Parg, _Container_base0* _Pvector)
    {
        *(long*)a = (long)_Parg;
        return a;
    }
    /// <summary>
    /// Reads the cursor's slot as an entity address. GetEntityPointerFromCursor performs the same
    /// read.
    /// </summary>
    internal static unsafe A3DEEntityType* GetEntityPointer(Block8_25* _It) => (A3DEEntityType*)*(long*)_It;
    internal static unsafe Block24_41* IdentityEntityValue(Block24_41* _Val) => _Val;
    internal static unsafe A3DEEntityType* GetEntityPointerFromCursor(Block8_25* a) => (A3DEEntityType*)*(long*)a;
    internal static unsafe void NoOpEntityCursorRange(Block8_25* _First, Block8_25* _Last) {}
    /// <summary>
    /// Copies the entity address held at _UIt into the cursor slot.
    /// </summary>
    internal static unsafe void AssignEntityPointer(Block8_25* _It, A3DEEntityType** _UIt) => *(long*)_It = *(long*)_UIt;
    internal static unsafe A3DEEntityType* IdentityEntityPtr(A3DEEntityType* _Ptr) => _Ptr;
    /// <summary>
    /// Stores the entity address directly into the iterator's slot.
    /// </summary>
    internal static unsafe void SetEntityIteratorPointer(Block8_12* a, A3DEEntityType* _It) => *(long*)a = (long)_It;
    internal static unsafe A3DEEntityType* IdentityEntityPointer(A3DEEntityType* _Ptr) => _Ptr;
}
