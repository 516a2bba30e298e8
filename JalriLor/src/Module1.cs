/*
 * Maps element counts to byte sizes and raw allocations, reads and writes 8-byte pointer slots
 * inside fixed native layouts, and turns 3D entity, GD&T and markup enum values into their
 * constant names. The allocation helpers check the count against a per-size limit, multiply by the
 * element size, and then send the request to idw (4096 bytes or more), to @new (1 to 4095 bytes),
 * or return null for zero bytes. Matching deallocators pass each node back to delete with a fixed
 * size of 48 bytes. Many helpers simply reinterpret a container pointer as another layout at the
 * same address, or return their argument unchanged, so callers can chain them without moving data.
 * The format methods return an empty string, or an unknown subtype name, for values they do not
 * list. All members are static and keep no state between calls.
 */
using App.NativeLayouts;

internal partial class Module1
{
    /// <summary>
    /// Returns the pointer unchanged, as does every UnwrapPointer overload in this class; no
    /// dereference happens, so a null argument comes back as null.
    /// </summary>
    internal static unsafe Record16Bytes53* UnwrapPointer(Record16Bytes53* _Val)
{
        return _Val;
    }

    internal static unsafe Record16Bytes55* UnwrapPointer(Record16Bytes55* _Val)
{
        return _Val;
    }

    /// <summary>
    /// Has an empty body: the range and the allocator are never read, so calling it has no effect
    /// on memory.
    /// </summary>
    internal static unsafe void DestroyRange(byte* _First, byte* _Last, cm* _Al)
    {
    }

    internal static unsafe void DestroyRange(void** _First, void** _Last, cv* _Al)
    {
    }

    /// <summary>
    /// Has an empty body, so neither argument is read or changed.
    /// </summary>
    internal static unsafe void SwapAllocators(ParentCursor* _Left, ParentCursor* _Right)
    {
    }
    
    internal static unsafe void SwapAllocators(cy* _Left, cy* _Right)
    {
    }
    
    /// <summary>
    /// Hands the node to hya by reinterpreting the same address as dv*;
    /// ReleaseRecord(Record16Bytes35*) makes the identical call.
    /// </summary>
    internal static unsafe void DestroyNodeA(Record16Bytes20* node)
    {
        hya((dv*) node);
    }
    
    /// <summary>
    /// Hands the node to hyb by reinterpreting the same address as dx*;
    /// ReleaseRecord(Record16Bytes45*) makes the identical call.
    /// </summary>
    internal static unsafe void DestroyNodeB(Record16Bytes30* node)
    {
        hyb((dx*) node);
    }

    /// <summary>
    /// Returns long.MaxValue (2^63 - 1), half of what MaxByteCount reports; the block argument is
    /// never read.
    /// </summary>
    internal static unsafe ulong MaxAllocationSize(Block24_122* block)
{
        return 9223372036854775807;
    }
    
    /// <summary>
    /// Treats _Count as a byte count with no upper-limit check, unlike the typed allocators below;
    /// the allocator argument is not read.
    /// </summary>
    internal static unsafe byte* AllocateBytes(cm* allocator, ulong _Count)
    {
        void* ptr;
        // Splits by size: 5000 bytes goes to idw, 100 bytes goes to @new, and 0 returns null
        // without calling either.
        if (_Count >= 4096)
        {
            ptr = idw(_Count);
        }
        else if (_Count != 0)
        {
            ptr = @new(_Count);
        }
        else
        {
            ptr = (void*) null;
        }

        return (byte*) ptr;
    }

    internal static unsafe cm* GetByteAllocator(cm* allocator)
{
        return allocator;
    }

    /// <summary>
    /// Returns ulong.MaxValue / 8 rounded down, the largest count whose times-8 product still fits
    /// in a ulong; the block is not read.
    /// </summary>
    internal static unsafe ulong MaxPointerCount(Block24_124* block)
{
        return 2305843009213693951;
    }

    /// <summary>
    /// Allocates room for _Count pointers of 8 bytes each, using the same size routing as
    /// AllocateBytes.
    /// </summary>
    internal static unsafe void** AllocatePointerArray(cv* allocator, ulong _Count)
{
        // The limit check comes before the multiplication, so a count above ulong.MaxValue / 8
        // reaches ifn instead of silently wrapping in the product.
        if (_Count > 2305843009213693951)
        {
            ifn();
        }

        // For example, 10 pointers give 80 bytes and go to @new, while 600 pointers give 4800
        // bytes and go to idw.
        ulong num = _Count * 8;
        void* ptr;
        if (num >= 4096)
        {
            ptr = idw(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = (void*) null;
        }

        return (void**) ptr;
    }

    internal static unsafe cv* GetPointerAllocator(cv* allocator)
{
        return allocator;
    }

    /// <summary>
    /// Reinterprets the container address as the record, which means the record sits at offset 0 of
    /// the container.
    /// </summary>
    internal static unsafe Record16Bytes60* GetRecord16Bytes60(ar* container)
{
        return (Record16Bytes60*) container;
    }

    internal static unsafe Record48Bytes05* AllocateNodes48(ParentCursor* allocator, ulong _Count)
{
        if (_Count > 384307168202282325)
        {
            ifn();
        }

        ulong num = _Count * 48;
        void* ptr;
        if (num >= 4096)
        {
            ptr = idw(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = (void*) null;
        }

        return (Record48Bytes05*) ptr;
    }

    internal static unsafe Record16Bytes50* GetRecord16Bytes50(au* container)
{
        return (Record16Bytes50*) container;
    }

    /// <summary>
    /// Same logic as AllocateNodes48, reached through a cy allocator and typed as Record48Bytes01.
    /// </summary>
    internal static unsafe Record48Bytes01* AllocateNodes48Alt(cy* allocator, ulong _Count)
{
        if (_Count > 384307168202282325)
        {
            ifn();
        }

        ulong num = _Count * 48;
        void* ptr;
        if (num >= 4096)
        {
            ptr = idw(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = (void*) null;
        }

        return (Record48Bytes01*) ptr;
    }

    /// <summary>
    /// Together with GetTreeProxy(cg*), this views the same cg address as two different layouts,
    /// both starting at offset 0.
    /// </summary>
    internal static unsafe Record16Bytes53* GetRecord16Bytes53(cg* container)
{
        return (Record16Bytes53*) container;
    }

    internal static unsafe TreeProxy* GetTreeProxy(cg* container)
{
        return (TreeProxy*) container;
    }

    /// <summary>
    /// Together with GetDequeProxy(ci*), this views the same ci address as two different layouts.
    /// </summary>
    internal static unsafe Record16Bytes55* GetRecord16Bytes55(ci* container)
{
        return (Record16Bytes55*) container;
    }

    internal static unsafe DequeProxy* GetDequeProxy(ci* container)
{
        return (DequeProxy*) container;
    }

    /// <summary>
    /// Each ReleaseRecord overload reinterprets the record as the pointer type that its callee
    /// expects and passes it on without reading it.
    /// </summary>
    internal static unsafe void ReleaseRecord(Record16Bytes40* record)
    {
        hxy((dr*) record);
    }
    
    internal static unsafe void ReleaseRecord(Record16Bytes38* record)
    {
        hxz((dt*) record);
    }
    
    internal static unsafe void ReleaseRecord(Record16Bytes35* record)
    {
        hya((dv*) record);
    }
    
    internal static unsafe void ReleaseRecord(Record16Bytes45* record)
    {
        hyb((dx*) record);
    }

    /// <summary>
    /// Reinterprets the block as its byte allocator at offset 0; nothing is copied.
    /// </summary>
    internal static unsafe cm* GetByteAllocator(Block24_122* block)
{
        return (cm*) block;
    }

    /// <summary>
    /// Returns ulong.MaxValue, because a byte count needs no size division.
    /// </summary>
    internal static unsafe ulong MaxByteCount(cm* allocator)
{
        return 18446744073709551615;
    }

    internal static unsafe cv* GetPointerAllocator(Block24_124* block)
{
        return (cv*) block;
    }

    internal static unsafe ulong MaxPointerArrayCount(cv* allocator)
{
        return 2305843009213693951;
    }

    /// <summary>
    /// Matches the limit that AllocateNodes48 enforces, so callers can check against it before
    /// allocating.
    /// </summary>
    internal static unsafe ulong MaxNodeCount(ar* container)
{
        return 384307168202282325;
    }

    internal static unsafe ulong MaxNodeCountAlt(au* container)
{
        return 384307168202282325;
    }

    internal static unsafe TreeProxy* GetTreeProxy(eg* container)
{
        return (TreeProxy*) container;
    }

    /// <summary>
    /// 329406144173384850 is ulong.MaxValue / 56 rounded down, the same bound that AllocateNodes56
    /// and NodeByteSize56 enforce.
    /// </summary>
    internal static unsafe ulong MaxNodeCount56(cg* container)
{
        return 329406144173384850;
    }

    internal static unsafe DequeProxy* GetDequeProxy(eh* container)
{
        return (DequeProxy*) container;
    }

    internal static unsafe ulong MaxNodeCount56Alt(ci* container)
{
        return 329406144173384850;
    }

    internal static unsafe cm* GetByteAllocator(cz* container)
{
        return (cm*) container;
    }

    internal static unsafe cv* GetPointerAllocator(da* container)
{
        return (cv*) container;
    }

    /// <summary>
    /// Both MaxAllocatorNodeCount overloads repeat the 48-byte node limit; the allocator argument
    /// is not read.
    /// </summary>
    internal static unsafe ulong MaxAllocatorNodeCount(ParentCursor* allocator)
{
        return 384307168202282325;
    }

    internal static unsafe ulong MaxAllocatorNodeCount(cy* allocator)
{
        return 384307168202282325;
    }

    internal static unsafe TreeProxy* GetTreeProxyAlt(cg* container)
{
        return (TreeProxy*) container;
    }

    /// <summary>
    /// Repeats the 56-byte node limit; the proxy argument is not read.
    /// </summary>
    internal static unsafe ulong MaxProxyNodeCount(TreeProxy* proxy)
{
        return 329406144173384850;
    }

    internal static unsafe DequeProxy* GetDequeProxyAlt(ci* container)
{
        return (DequeProxy*) container;
    }

    internal static unsafe ulong MaxProxyNodeCount(DequeProxy* proxy)
{
        return 329406144173384850;
    }

    internal static unsafe TreeProxy* GetTreeProxyAlt(eg* container)
{
        return (TreeProxy*) container;
    }

    internal static unsafe DequeProxy* GetDequeProxyAlt(eh* container)
{
        return (DequeProxy*) container;
    }

    /// <summary>
    /// Writes the address of value into the first 8 bytes of target and returns target;
    /// GetStoredPointer reads it back. The overloads at StorePointerAlt and the tagged StorePointer
    /// do the same write.
    /// </summary>
    internal static unsafe Block8_106* StorePointer(Block8_106* target, void** value)
{
        *(long*) target = (long) value;
        return (Block8_106*) target;
    }

    internal static unsafe NativeRef* GetNativeRef(NativeRef* self)
{
        return self;
    }
    
    /// <summary>
    /// Frees exactly one 48-byte node through delete; the allocator argument is not read.
    /// </summary>
    internal static unsafe void DeallocateNode48(ParentCursor* _Al, Record48Bytes05* _Ptr)
    {
        delete((void*) _Ptr, 48UL);
    }
    
    internal static unsafe void DeallocateNode48Alt(cy* _Al, Record48Bytes01* _Ptr)
    {
        delete((void*) _Ptr, 48UL);
    }

    internal static unsafe cx* ForwardArg(cx* _Arg)
{
        return _Arg;
    }

    internal static unsafe _Zero_then_variadic_args_t* ForwardArg(_Zero_then_variadic_args_t* _Arg)
{
        return _Arg;
    }
    
    /// <summary>
    /// Copies the 8-byte pointer held in source into _Obj. Source keeps its value, so both slots
    /// now refer to the same node.
    /// </summary>
    internal static unsafe void CopyNodeHandle(Record48Bytes05** _Obj, Record48Bytes05** source)
    {
        *(long*) _Obj = *(long*) source;
    }
    
    internal static unsafe void CopyNodeHandle(Record48Bytes01** _Obj, Record48Bytes01** source)
    {
        *(long*) _Obj = *(long*) source;
    }

    /// <summary>
    /// Saves the old slot value before writing the new one; that order is what lets the old pointer
    /// be returned. If both arguments name the same slot, the value stays the same and is also
    /// returned. The reads and writes are plain, not atomic.
    /// </summary>
    internal static unsafe Record48Bytes05* ExchangeNodeHandle(Record48Bytes05** _Val, Record48Bytes05** _New_val)
{
        long num = *(long*) _Val;
        *(long*) _Val = (long) _New_val[0];
        return (Record48Bytes05*) num;
    }
    
    /// <summary>
    /// Does the same as DeallocateNode48: one 48-byte delete, with the allocator unused.
    /// </summary>
    internal static unsafe void DeallocateNodeSafe48(ParentCursor* _Al, Record48Bytes05* _Ptr)
    {
        delete((void*) _Ptr, 48UL);
    }

    internal static unsafe Record48Bytes01* ExchangeNodeHandle(Record48Bytes01** _Val, Record48Bytes01** _New_val)
{
        long num = *(long*) _Val;
        *(long*) _Val = (long) _New_val[0];
        return (Record48Bytes01*) num;
    }
    
    internal static unsafe void DeallocateNodeSafe48Alt(cy* _Al, Record48Bytes01* _Ptr)
    {
        delete((void*) _Ptr, 48UL);
    }
    
    /// <summary>
    /// Has an empty body, so the slot keeps whatever pointer it held.
    /// </summary>
    internal static unsafe void ResetNodePointer(Record56Bytes03** _Obj)
    {
    }

    /// <summary>
    /// Same exchange as above, but the new value is read through a void** slot.
    /// </summary>
    internal static unsafe Record56Bytes03* ExchangeNodeHandle(Record56Bytes03** _Val, void** _New_val)
{
        long num = *(long*) _Val;
        *(long*) _Val = *(long*) _New_val;
        return (Record56Bytes03*) num;
    }
    
    internal static unsafe void ResetNodePointerAlt(Record56Bytes01** _Obj)
    {
    }

    internal static unsafe Record56Bytes01* ExchangeNodeHandle(Record56Bytes01** _Val, void** _New_val)
{
        long num = *(long*) _Val;
        *(long*) _Val = *(long*) _New_val;
        return (Record56Bytes01*) num;
    }
    
    internal static unsafe void ResetNodeHandleAlt(Record48Bytes01** _Obj)
    {
    }

    /// <summary>
    /// Returns the pointer itself; no bytes are moved or cleared.
    /// </summary>
    internal static unsafe Block16_87* MoveValue(Block16_87* _Val)
{
        return _Val;
    }
    
    /// <summary>
    /// Has an empty body: the element is neither read nor changed.
    /// </summary>
    internal static unsafe void DestroyElement(cy* allocator, Block16_87* _Ptr)
    {
    }

    internal static unsafe Record48Bytes01* ExchangeNodeHandle(Record48Bytes01** _Val, void** _New_val)
{
        long num = *(long*) _Val;
        *(long*) _Val = *(long*) _New_val;
        return (Record48Bytes01*) num;
    }
    
    internal static unsafe void ResetNodeHandle(Record48Bytes05** _Obj)
    {
    }
    
    internal static unsafe void DestroyElement(ParentCursor* allocator, Block16_97* _Ptr)
    {
    }

    internal static unsafe Record48Bytes05* ExchangeNodeHandle(Record48Bytes05** _Val, void** _New_val)
{
        long num = *(long*) _Val;
        *(long*) _Val = *(long*) _New_val;
        return (Record48Bytes05*) num;
    }

    /// <summary>
    /// Returns a pointer, not a value, so the caller sees later writes to the chosen slot. Ties go
    /// to _Left: with 3 and 3 the left pointer comes back; with 7 and 2 the right one does.
    /// </summary>
    internal static unsafe ulong* SmallerOf(ulong* _Left, ulong* _Right)
{
        return *_Right >= *_Left ? _Left : _Right;
    }

    internal static ulong IdentityCount(ulong _Count)
{
        return _Count;
    }

    internal static unsafe void* AllocateRawBytes(ulong _Bytes)
{
        if (_Bytes >= 4096)
        {
            return idw(_Bytes);
        }

        if (_Bytes != 0)
    {
            return @new(_Bytes);
        }

        return (void*) null;
    }

    /// <summary>
    /// Computes only the byte size used by AllocatePointerArray, under the same guard; for example,
    /// a count of 3 gives 24.
    /// </summary>
    internal static ulong PointerArrayByteSize(ulong _Count)
{
        if (_Count > 2305843009213693951)
        {
            ifn();
        }

        return _Count * 8;
    }

    internal static unsafe Record16Bytes60* MoveValue(Record16Bytes60* _Val)
{
        return _Val;
    }

    /// <summary>
    /// Computes only the byte size used by AllocateNodes48; for example, a count of 10 gives 480.
    /// </summary>
    internal static ulong NodeByteSize48(ulong _Count)
{
        if (_Count > 384307168202282325)
        {
            ifn();
        }

        return _Count * 48;
    }

    internal static unsafe Record16Bytes50* MoveValue(Record16Bytes50* _Val)
{
        return _Val;
    }

    internal static unsafe Record16Bytes53* MoveValue(Record16Bytes53* _Val)
{
        return _Val;
    }

    internal static unsafe Record16Bytes55* MoveValue(Record16Bytes55* _Val)
{
        return _Val;
    }

    internal static unsafe ParentCursor* GetNodeAllocator(ParentCursor* allocator)
{
        return allocator;
    }

    internal static unsafe cy* GetNodeAllocator(cy* allocator)
{
        return allocator;
    }

    /// <summary>
    /// Every GetComparer overload reinterprets its container as cx*, so the comparer lives at
    /// offset 0.
    /// </summary>
    internal static unsafe cx* GetComparer(cg* container)
{
        return (cx*) container;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsLessIterator(cx* comparer, void** _Left, void** _Right)
{
        return *(ulong*) _Left < *(ulong*) _Right;
    }

    internal static unsafe cx* GetComparer(ci* container)
{
        return (cx*) container;
    }

    internal static unsafe cx* GetComparer(ev* container)
{
        return (cx*) container;
    }

    internal static unsafe cx* GetComparer(ew* container)
{
        return (cx*) container;
    }

    internal static unsafe Record56Bytes01* AllocateNodes56(TreeProxy* proxy, ulong _Count)
{
        if (_Count > 329406144173384850)
        {
            ifn();
        }

        ulong num = _Count * 56;
        void* ptr;
        if (num >= 4096)
        {
            ptr = idw(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = (void*) null;
        }

        return (Record56Bytes01*) ptr;
    }

    /// <summary>
    /// Same as AllocateNodes56, reached through a DequeProxy and typed as Record56Bytes03.
    /// </summary>
    internal static unsafe Record56Bytes03* AllocateNodes56Alt(DequeProxy* proxy, ulong _Count)
{
        if (_Count > 329406144173384850)
        {
            ifn();
        }

        ulong num = _Count * 56;
        void* ptr;
        if (num >= 4096)
        {
            ptr = idw(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = (void*) null;
        }

        return (Record56Bytes03*) ptr;
    }

    /// <summary>
    /// Reinterprets the value's first 8 bytes as a pointer slot; the other AsPointerSlot overloads
    /// do the same for their layouts.
    /// </summary>
    internal static unsafe void** AsPointerSlot(Block16_97* _Val)
{
        return (void**) _Val;
    }

    /// <summary>
    /// Every ForwardArg, ForwardArgSecond and ForwardArgThird overload returns its argument
    /// unchanged.
    /// </summary>
    internal static unsafe Record48Bytes05** ForwardArg(Record48Bytes05** _Arg)
{
        return _Arg;
    }

    internal static unsafe bool* ForwardArg(bool* _Arg)
{
        return _Arg;
    }

    internal static unsafe Block8_106* StorePointerAlt(Block8_106* target, void** _This_arg)
{
        *(long*) target = (long) _This_arg;
        return target;
    }

    internal static unsafe piecewise_construct_t* ForwardArg(piecewise_construct_t* _Arg)
{
        return _Arg;
    }

    internal static unsafe Block8_106* ForwardArg(Block8_106* _Arg)
{
        return _Arg;
    }

    internal static unsafe NativeRef* ForwardArg(NativeRef* _Arg)
{
        return _Arg;
    }
    
    /// <summary>
    /// Behaves exactly like CopyNodeHandle: the source slot is copied into _Obj and left intact.
    /// </summary>
    internal static unsafe void CopyNodeHandleAlt(Record48Bytes05** _Obj, Record48Bytes05** source)
    {
        *(long*) _Obj = *(long*) source;
    }

    internal static unsafe Record48Bytes05** ForwardArgSecond(Record48Bytes05** _Arg)
{
        return _Arg;
    }

    internal static unsafe void** AsPointerSlot(Block16_87* _Val)
{
        return (void**) _Val;
    }

    internal static unsafe Record48Bytes01** ForwardArg(Record48Bytes01** _Arg)
{
        return _Arg;
    }
    
    internal static unsafe void CopyNodeHandleAlt(Record48Bytes01** _Obj, Record48Bytes01** source)
    {
        *(long*) _Obj = *(long*) source;
    }

    internal static unsafe Record48Bytes01** ForwardArgSecond(Record48Bytes01** _Arg)
{
        return _Arg;
    }

    internal static unsafe void** AsPointerSlot(Block24_90* _Val)
{
        return (void**) _Val;
    }

    internal static unsafe Record56Bytes01** ForwardArg(Record56Bytes01** _Arg)
{
        return _Arg;
    }
    
    internal static unsafe void CopyNodeHandle(Record56Bytes01** _Obj, Record56Bytes01** source)
    {
        *(long*) _Obj = *(long*) source;
    }

    internal static unsafe Record56Bytes01** ForwardArgSecond(Record56Bytes01** _Arg)
{
        return _Arg;
    }

    internal static unsafe void** AsPointerSlot(Block24_92* _Val)
{
        return (void**) _Val;
    }
    
    internal static unsafe Record56Bytes03** ForwardArg(Record56Bytes03** _Arg)
{
        return _Arg;
    }
    
    internal static unsafe void CopyNodeHandle(Record56Bytes03** _Obj, Record56Bytes03** source)
    {
        *(long*) _Obj = *(long*) source;
    }

    internal static unsafe Record56Bytes03** ForwardArgSecond(Record56Bytes03** _Arg)
{
        return _Arg;
    }

    internal static unsafe Record48Bytes05** MoveValue(Record48Bytes05** _Val)
{
        return _Val;
    }

    /// <summary>
    /// Passes three things to iev: the container viewed as ParentCursor*, the first 8 bytes of the
    /// container as a long, and the value. The copy tag and the policy are not read.
    /// </summary>
    internal static unsafe Record48Bytes05* CopyNode(ar* container, Block16_97* _Val, ar._Copy_tag copyTag, aq policy)
{
        return iev((ParentCursor*) container, *(long*) container, _Val);
    }

    internal static unsafe Record48Bytes01** MoveValue(Record48Bytes01** _Val)
{
        return _Val;
    }

    /// <summary>
    /// Mirrors CopyNode for the au container: iex gets the container as cy*, its first 8 bytes, and
    /// the value.
    /// </summary>
    internal static unsafe Record48Bytes01* CopyNodeAlt(au* container, Block16_87* _Val, au._Copy_tag copyTag, aq policy)
{
        return iex((cy*) container, *(long*) container, _Val);
    }

    internal static unsafe byte* UnwrapPointer(byte* _Ptr)
{
        return _Ptr;
    }

    internal static unsafe void** UnwrapPointer(void** _Ptr)
{
        return _Ptr;
    }

    /// <summary>
    /// Computes only the byte size used by the 56-byte allocators; for example, a count of 2 gives
    /// 112.
    /// </summary>
    internal static ulong NodeByteSize56(ulong _Count)
{
        if (_Count > 329406144173384850)
        {
            ifn();
        }

        return _Count * 56;
    }

    internal static unsafe Block8_106* StorePointer(Block8_106* target, _Exact_args_t tag, void** _This_arg)
{
        *(long*) target = (long) _This_arg;
        return target;
    }

    internal static unsafe Record48Bytes05** ForwardArgThird(Record48Bytes05** _Arg)
{
        return _Arg;
    }

    internal static unsafe Record48Bytes01** ForwardArgThird(Record48Bytes01** _Arg)
{
        return _Arg;
    }

    internal static unsafe Record56Bytes01** MoveValue(Record56Bytes01** _Val)
{
        return _Val;
    }

    internal static unsafe Record56Bytes01** ForwardArgThird(Record56Bytes01** _Arg)
{
        return _Arg;
    }

    internal static unsafe Record56Bytes03** MoveValue(Record56Bytes03** _Val)
{
        return _Val;
    }

    internal static unsafe Record56Bytes03** ForwardArgThird(Record56Bytes03** _Arg)
{
        return _Arg;
    }

    /// <summary>
    /// Makes the same iev call as the tagged CopyNode overload, without the unused tag arguments.
    /// </summary>
    internal static unsafe Record48Bytes05* CopyNode(ar* container, Block16_97* value)
{
        return iev((ParentCursor*) container, *(long*) container, value);
    }

    internal static unsafe Record48Bytes01* CopyNodeAlt(au* container, Block16_87* value)
{
        return iex((cy*) container, *(long*) container, value);
    }

    /// <summary>
    /// Returns self and writes nothing into it.
    /// </summary>
    internal static unsafe NativeRef* ConstructNativeRef(NativeRef* self, _Exact_args_t tag)
{
        return self;
    }

    internal static unsafe Record8Bytes35* StorePointer(Record8Bytes35* target, void** _Arg)
{
        *(long*) target = (long) _Arg;
        return target;
    }

    internal static unsafe Block16_97* ForwardArg(Block16_97* _Arg)
{
        return _Arg;
    }

    internal static unsafe Block16_87* ForwardArg(Block16_87* _Arg)
{
        return _Arg;
    }

    internal static unsafe Block8_106* ForwardArgSecond(Block8_106* _Arg)
{
        return _Arg;
    }

    /// <summary>
    /// Reads the first 8 bytes of the tuple back as a pointer, undoing StorePointer.
    /// </summary>
    internal static unsafe void** GetStoredPointer(Block8_106* _Tuple)
{
        return (void**) *(long*) _Tuple;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeRef* AssignNativeRef(NativeRef* self, NativeRef* other)
{
        return self;
    }

    internal static unsafe void* AllocateSized(ulong _Bytes)
{
        return @new(_Bytes);
    }

    internal static unsafe NativeRef* ReturnNativeRef(NativeRef* self)
{
        return self;
    }

    internal static long MaxSignedLength()
{
        return long.MaxValue;
    }

    /// <summary>
    /// Returns _Where as given; _Size is not read and nothing is written.
    /// </summary>
    internal static unsafe void* ConstructAt(ulong _Size, void* _Where)
{
        return _Where;
    }

    /// <summary>
    /// This method and the four proxy and container helpers after it have empty bodies or return
    /// their first argument, so they change no state.
    /// </summary>
    internal static unsafe void AdvanceIterator(_Iterator_base0* iterator, void* container)
    {
    }
    internal static unsafe void ReleaseProxy(_Fake_proxy_ptr_impl* proxy)
    {
    }

    internal static unsafe _Fake_proxy_ptr_impl* InitProxy(_Fake_proxy_ptr_impl* proxy, _Fake_allocator* allocator, _Container_base0* container)
{
        return proxy;
    }
    internal static unsafe void ReleaseContainer(_Container_base0* container)
    {
    }

    internal static unsafe void ReleaseContainerWithAllocator(_Container_base0* container, _Fake_allocator* allocator)
    {
    }

    /// <summary>
    /// Subtracting 231 maps entity values 231 through 241 onto cases 0 through 10. For example, 232
    /// becomes case 1 and returns "kA3DTypeRiBrepModel"; 230 becomes -1 and falls to default, so
    /// the result is empty.
    /// </summary>
    internal static string FormatRepItemType(A3DEEntityType t)
    {
        var empty = string.Empty;
        switch (- 231 + (long) t)
        {
            
            case 0:
                empty = "kA3DTypeRiRepresentationItem";
                break;
            case 1:
                empty = "kA3DTypeRiBrepModel";
                break;
            case 2:
                empty = "kA3DTypeRiCurve";
                break;
            case 3:
                empty = "kA3DTypeRiDirection";
                break;
            case 4:
                empty = "kA3DTypeRiPlane";
                break;
            case 5:
                empty = "kA3DTypeRiPointSet";
                break;
            case 6:
                empty = "kA3DTypeRiPolyBrepModel";
                break;
            case 7:
                empty = "kA3DTypeRiPolyWire";
                break;
            case 8:
                empty = "kA3DTypeRiSet";
                break;
            case 9:
                empty = "kA3DTypeRiCoordinateSystem";
                break;
            case 10:
                empty = "kA3DTypeRiCoordinateSystemItem";
                break;
            default:
                break;
        }
        return empty;
    }

    /// <summary>
    /// Subtracting 141 maps values 141 through 157 onto cases 0 through 16. For example, 157
    /// becomes case 16 and returns "kA3DTypeTopoWireBody"; anything outside that range returns
    /// empty.
    /// </summary>
    internal static string FormatTopoType(A3DEEntityType t)
    {
        var empty = string.Empty;
        switch (- 141 +  (long) t)
        {
            
            case 0:
                empty = "kA3DTypeTopoContext";
                break;
            case 1:
                empty = "kA3DTypeTopoItem";
                break;
            case 2:
                empty = "kA3DTypeTopoMultipleVertex";
                break;
            case 3:
                empty = "kA3DTypeTopoUniqueVertex";
                break;
            case 4:
                empty = "kA3DTypeTopoWireEdge";
                break;
            case 5:
                empty = "kA3DTypeTopoEdge";
                break;
            case 6:
                empty = "kA3DTypeTopoCoEdge";
                break;
            case 7:
                empty = "kA3DTypeTopoLoop";
                break;
            case 8:
                empty = "kA3DTypeTopoFace";
                break;
            case 9:
                empty = "kA3DTypeTopoShell";
                break;
            case 10:
                empty = "kA3DTypeTopoConnex";
                break;
            case 11:
                empty = "kA3DTypeTopoBody";
                break;
            case 12:
                empty = "kA3DTypeTopoSingleWireBody";
                break;
            case 13:
                empty = "kA3DTypeTopoBrepData";
                break;
            // Cases 14 and 15 (values 155 and 156) assign nothing, so those inputs return an empty
            // string, just like unmatched ones.
            case 14:
                break;
            case 15:
                break;
            case 16:
                empty = "kA3DTypeTopoWireBody";
                break;
            default:
                break;
        }
        return empty;
    }

    /// <summary>
    /// Each listed member maps to a string that equals its own name; any other value returns an
    /// empty string.
    /// </summary>
    internal static string FormatDimensionType(EA3DMDDimensionType t)
    {
        var empty = string.Empty;
        switch (t)
        {
            
            case EA3DMDDimensionType.KEA3DMDDimensionTypeDistance:
                empty = "KEA3DMDDimensionTypeDistance";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeDistanceOffset:
                empty = "KEA3DMDDimensionTypeDistanceOffset";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeLength:
                empty = "KEA3DMDDimensionTypeLength";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeLengthCurvilinear:
                empty = "KEA3DMDDimensionTypeLengthCurvilinear";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeAngle:
                empty = "KEA3DMDDimensionTypeAngle";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeRadius:
                empty = "KEA3DMDDimensionTypeRadius";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeRadiusTangent:
                empty = "KEA3DMDDimensionTypeRadiusTangent";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeRadiusCylinder:
                empty = "KEA3DMDDimensionTypeRadiusCylinder";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeRadiusEdge:
                empty = "KEA3DMDDimensionTypeRadiusEdge";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeDiameter:
                empty = "KEA3DMDDimensionTypeDiameter";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeDiameterTangent:
                empty = "KEA3DMDDimensionTypeDiameterTangent";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeDiameterCylinder:
                empty = "KEA3DMDDimensionTypeDiameterCylinder";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeDiameterEdge:
                empty = "KEA3DMDDimensionTypeDiameterEdge";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeDiameterCone:
                empty = "KEA3DMDDimensionTypeDiameterCone";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeChamfer:
                empty = "KEA3DMDDimensionTypeChamfer";
                break;
            case EA3DMDDimensionType.KEA3DMDDimensionTypeSlope:
                empty = "KEA3DMDDimensionTypeSlope";
                break;
            default:
                break;
        }
        return empty;
    }

    /// <summary>
    /// A3DMD_EGDTModifierMax returns an empty string, while KEA3DGDTModifierST, listed after it,
    /// still gets its name.
    /// </summary>
    internal static string FormatGDTModifierType(EA3DMDGDTModifierType t)
    {
        var empty = string.Empty;
        switch (t)
        {
            
            case EA3DMDGDTModifierType.KEA3DGDTModifierNone:
                empty = "KEA3DGDTModifierNone";
                break;
            case EA3DMDGDTModifierType.KEA3DGDTModifierMax:
                empty = "KEA3DGDTModifierMax";
                break;
            case EA3DMDGDTModifierType.KEA3DGDTModifierMin:
                empty = "KEA3DGDTModifierMin";
                break;
            case EA3DMDGDTModifierType.KEA3DGDTModifierProj:
                empty = "KEA3DGDTModifierProj";
                break;
            case EA3DMDGDTModifierType.KEA3DGDTModifierFree:
                empty = "KEA3DGDTModifierFree";
                break;
            case EA3DMDGDTModifierType.KEA3DGDTModifierRfs:
                empty = "KEA3DGDTModifierRfs";
                break;
            case EA3DMDGDTModifierType.KEA3DGDTModifierTangent:
                empty = "KEA3DGDTModifierTangent";
                break;
            // This case has no assignment, so the result stays empty.
            case EA3DMDGDTModifierType.A3DMD_EGDTModifierMax:
                break;
            case EA3DMDGDTModifierType.KEA3DGDTModifierST:
                empty = "KEA3DGDTModifierST";
                break;
            default:
                break;
        }
        return empty;
    }

    /// <summary>
    /// There is no default case, so unlisted values skip the switch and return empty. The None
    /// member yields "KEA3DGDTValueNone", which differs from its member name.
    /// </summary>
    internal static string FormatGDTValueType(A3DMDGDTValueType t)
    {
        var empty = string.Empty;
        switch (t)
        {
            case A3DMDGDTValueType.A3DGDTValueNone:
                empty = "KEA3DGDTValueNone";
                break;
            
            case A3DMDGDTValueType.KEA3DGDTValueDiameter:
                empty = "KEA3DGDTValueDiameter";
                break;
            
            case A3DMDGDTValueType.KEA3DGDTValueRadius:
                empty = "KEA3DGDTValueRadius";
                break;
        }
        return empty;
    }

    /// <summary>
    /// Maps each listed GD&amp;T type to its own name; unmatched values return an empty string.
    /// </summary>
    internal static string FormatGDTType(EA3DGDTType t)
    {
        var empty = string.Empty;
        switch (t)
        {
            
            case EA3DGDTType.KEA3DGDTTypeNone:
                empty = "KEA3DGDTTypeNone";
                break;
            case EA3DGDTType.KEA3DGDTTypeStraightness:
                empty = "KEA3DGDTTypeStraightness";
                break;
            case EA3DGDTType.KEA3DGDTTypeFlatness:
                empty = "KEA3DGDTTypeFlatness";
                break;
            case EA3DGDTType.KEA3DGDTTypeCircularity:
                empty = "KEA3DGDTTypeCircularity";
                break;
            case EA3DGDTType.KEA3DGDTTypeCylindricity:
                empty = "KEA3DGDTTypeCylindricity";
                break;
            case EA3DGDTType.KEA3DGDTTypeLineProfile:
                empty = "KEA3DGDTTypeLineProfile";
                break;
            case EA3DGDTType.KEA3DGDTTypeSurfaceProfile:
                empty = "KEA3DGDTTypeSurfaceProfile";
                break;
            case EA3DGDTType.KEA3DGDTTypeAngularity:
                empty = "KEA3DGDTTypeAngularity";
                break;
            case EA3DGDTType.KEA3DGDTTypePerpendicularity:
                empty = "KEA3DGDTTypePerpendicularity";
                break;
            case EA3DGDTType.KEA3DGDTTypeParallelism:
                empty = "KEA3DGDTTypeParallelism";
                break;
            case EA3DGDTType.KEA3DGDTTypePosition:
                empty = "KEA3DGDTTypePosition";
                break;
            case EA3DGDTType.KEA3DGDTTypeConcentricity:
                empty = "KEA3DGDTTypeConcentricity";
                break;
            case EA3DGDTType.KEA3DGDTTypeSymmetry:
                empty = "KEA3DGDTTypeSymmetry";
                break;
            case EA3DGDTType.KEA3DGDTTypeCircularRunout:
                empty = "KEA3DGDTTypeCircularRunout";
                break;
            case EA3DGDTType.KEA3DGDTTypeTotalRunout:
                empty = "KEA3DGDTTypeTotalRunout";
                break;
            default:
                break;
        }
        return empty;
    }

    /// <summary>
    /// Maps each listed markup type to its own name; unmatched values return an empty string.
    /// </summary>
    internal static string FormatMarkupType(A3DEMarkupType t)
    {
        var empty = string.Empty;
        switch (t)
        {
            
            case A3DEMarkupType.kA3DMarkupTypeUnknown:
                empty = "kA3DMarkupTypeUnknown";
                break;
            case A3DEMarkupType.kA3DMarkupTypeText:
                empty = "kA3DMarkupTypeText";
                break;
            case A3DEMarkupType.kA3DMarkupTypeDimension:
                empty = "kA3DMarkupTypeDimension";
                break;
            case A3DEMarkupType.kA3DMarkupTypeArrow:
                empty = "kA3DMarkupTypeArrow";
                break;
            case A3DEMarkupType.kA3DMarkupTypeBalloon:
                empty = "kA3DMarkupTypeBalloon";
                break;
            case A3DEMarkupType.kA3DMarkupTypeCircleCenter:
                empty = "kA3DMarkupTypeCircleCenter";
                break;
            case A3DEMarkupType.kA3DMarkupTypeCoordinate:
                empty = "kA3DMarkupTypeCoordinate";
                break;
            case A3DEMarkupType.kA3DMarkupTypeDatum:
                empty = "kA3DMarkupTypeDatum";
                break;
            case A3DEMarkupType.kA3DMarkupTypeFastener:
                empty = "kA3DMarkupTypeFastener";
                break;
            case A3DEMarkupType.kA3DMarkupTypeGdt:
                empty = "kA3DMarkupTypeGdt";
                break;
            case A3DEMarkupType.kA3DMarkupTypeLocator:
                empty = "kA3DMarkupTypeLocator";
                break;
            case A3DEMarkupType.kA3DMarkupTypeMeasurementPoint:
                empty = "kA3DMarkupTypeMeasurementPoint";
                break;
            case A3DEMarkupType.kA3DMarkupTypeRoughness:
                empty = "kA3DMarkupTypeRoughness";
                break;
            case A3DEMarkupType.kA3DMarkupTypeWelding:
                empty = "kA3DMarkupTypeWelding";
                break;
            case A3DEMarkupType.kA3DMarkupTypeTable:
                empty = "kA3DMarkupTypeTable";
                break;
            case A3DEMarkupType.kA3DMarkupTypeOther:
                empty = "kA3DMarkupTypeOther";
                break;
            default:
                break;
        }
        return empty;
    }

    /// <summary>
    /// The markup type picks which subtype table applies, because the same subtype value means
    /// different things under different types. The result starts as the unknown name, and only
    /// Datum, Dimension, Gdt, Welding and Other can replace it; any other type keeps the unknown
    /// name.
    /// </summary>
    internal static string FormatMarkupSubType(A3DEMarkupType t, A3DEMarkupSubType st)
    {
        var str = "kA3DMarkupSubTypeUnknown";
        if (t == A3DEMarkupType.kA3DMarkupTypeDatum)
        {
            switch (st)
            {
                
                case A3DEMarkupSubType.kA3DMarkupSubTypeDatumIdent:
                    str = "kA3DMarkupSubTypeDatumIdent";
                    break;
                case A3DEMarkupSubType.kA3DMarkupSubTypeDatumTarget:
                    str = "kA3DMarkupSubTypeDatumTarget";
                    break;
            }
            // The EnumMax check sits after the switch instead of inside it, but it still only
            // overrides the result when st matches exactly.
            if (st == A3DEMarkupSubType.kA3DMarkupSubTypeDatumEnumMax)
            {
                str = "kA3DMarkupSubTypeDatumEnumMax";
            }
        }
        else
        {
            if (t == A3DEMarkupType.kA3DMarkupTypeDimension)
            {
                // Subtracting 1 maps subtypes 1 through 20 onto cases 0 through 19. For example, 7
                // becomes case 6 and returns "kA3DMarkupSubTypeDimensionRadius"; 0 becomes -1 and
                // keeps the unknown name.
                switch (- 1 + (long) st)
                {
                    
                    case 0:
                        str = "kA3DMarkupSubTypeDimensionDistance";
                        break;
                    case 1:
                        str = "kA3DMarkupSubTypeDimensionDistanceOffset";
                        break;
                    case 2:
                        str = "kA3DMarkupSubTypeDimensionDistanceCumulate";
                        break;
                    case 3:
                        str = "kA3DMarkupSubTypeDimensionChamfer";
                        break;
                    case 4:
                        str = "kA3DMarkupSubTypeDimensionSlope";
                        break;
                    case 5:
                        str = "kA3DMarkupSubTypeDimensionOrdinate";
                        break;
                    case 6:
                        str = "kA3DMarkupSubTypeDimensionRadius";
                        break;
                    case 7:
                        str = "kA3DMarkupSubTypeDimensionRadiusTangent";
                        break;
                    case 8:
                        str = "kA3DMarkupSubTypeDimensionRadiusCylinder";
                        break;
                    case 9:
                        str = "kA3DMarkupSubTypeDimensionRadiusEdge";
                        break;
                    case 10:
                        str = "kA3DMarkupSubTypeDimensionDiameter";
                        break;
                    case 11:
                        str = "kA3DMarkupSubTypeDimensionDiameterTangent";
                        break;
                    case 12:
                        str = "kA3DMarkupSubTypeDimensionDiameterCylinder";
                        break;
                    case 13:
                        str = "kA3DMarkupSubTypeDimensionDiameterEdge";
                        break;
                    case 14:
                        str = "kA3DMarkupSubTypeDimensionDiameterCone";
                        break;
                    case 15:
                        str = "kA3DMarkupSubTypeDimensionLength";
                        break;
                    case 16:
                        str = "kA3DMarkupSubTypeDimensionLengthCurvilinear";
                        break;
                    case 17:
                        str = "kA3DMarkupSubTypeDimensionLengthCircular";
                        break;
                    case 18:
                        str = "kA3DMarkupSubTypeDimensionAngle";
                        break;
                    case 19:
                        str = "kA3DMarkupSubTypeDimensionEnumMax";
                        break;
                    default:
                        break;
                }
            }
            else if (t == A3DEMarkupType.kA3DMarkupTypeGdt)
            {
                // Under Gdt, only Fcf and EnumMax get names; every other subtype keeps the unknown
                // name.
                if (st != A3DEMarkupSubType.kA3DMarkupSubTypeGdtFcf)
                {
                    if (st == A3DEMarkupSubType.kA3DMarkupSubTypeGdtEnumMax)
                    {
                        str = "kA3DMarkupSubTypeGdtEnumMax";
                    }
                }
                else
                {
                    str = "kA3DMarkupSubTypeGdtFcf";
                }
            }
            else if (t == A3DEMarkupType.kA3DMarkupTypeWelding)
            {
                switch (st)
                {
                    
                    case A3DEMarkupSubType.kA3DMarkupSubTypeWeldingLine:
                        str = "kA3DMarkupSubTypeWeldingLine";
                        break;
                    case A3DEMarkupSubType.kA3DMarkupSubTypeWeldingSpot:
                        str = "kA3DMarkupSubTypeWeldingSpot";
                        break;
                }
                // The output starts with a lowercase k even though the enum member starts with an
                // uppercase K.
                if (st == A3DEMarkupSubType.KA3DMarkupSubTypeWeldingEnumMax)
                {
                    str = "kA3DMarkupSubTypeWeldingEnumMax";
                }
            }
            else if (t == A3DEMarkupType.kA3DMarkupTypeOther)
            {
                // Subtracting 1 maps subtypes 1 through 6 onto cases 0 through 5. For example, 5
                // becomes case 4 and returns "kA3DMarkupSubTypeOtherRegion"; values outside that
                // range keep the unknown name.
                switch (- 1 + (long) st)
                {
                    
                    case 0:
                        str = "kA3DMarkupSubTypeOtherSymbolUser";
                        break;
                    case 1:
                        str = "kA3DMarkupSubTypeOtherSymbolUtility";
                        break;
                    case 2:
                        str = "kA3DMarkupSubTypeOtherSymbolCustom";
                        break;
                    case 3:
                        str = "kA3DMarkupSubTypeOtherGeometricReference";
                        break;
                    case 4:
                        str = "kA3DMarkupSubTypeOtherRegion";
                        break;
                    case 5:
                        str = "kA3DMarkupSubTypeOtherEnumMax";
                        break;
                    default:
                        break;
                }
            }
        }
        return str;
    }
}
