/*
 * Collects static helpers that treat native memory as typed blocks. Small wrappers keep one
 * pointer in their first word and are then compared, advanced and read through that word. Tree and
 * list helpers build, exchange and release nodes of fixed 72- and 48-byte sizes. Allocators turn
 * an element count into a byte size and route it to idw, NativeNew or null. Alongside these, the
 * code converts strings to NUL-terminated UTF-8, maps a PRC unit scale to the nearest
 * CADModelUnits member, and reads or writes the static fields bun, bum, bul, buk, buj and buh used
 * by the drawing callbacks near the end.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARSALIA.CAD;
using GARSALIA.Geometry;
using GARSALIA.Core;
using System.Runtime.InteropServices;
using App.NativeLayouts;
using Core = GARSALIA.Core;

internal unsafe partial class Module1
{
    /// <summary>
    /// Appends a NUL character before encoding, so the returned bytes end in a zero byte that
    /// native code can use as a terminator. A null str still yields one zero byte, because string
    /// concatenation treats null as empty.
    /// </summary>
    internal static byte[] GetUTF8FromString(string str)
    {
        return Encoding.UTF8.GetBytes(str + "\0");
    }

    internal static CADModelUnits GetCADModelUnitsFromPRCModelFileUnitsValue(double value)
    {
        // The map's values are each unit's length in millimetres, with Millimeter at 1.0. A unit
        // must have an entry here on that scale to be matchable.
        Dictionary<CADModelUnits, double> modelUnitsValueMap = new Dictionary<CADModelUnits, double>();
        modelUnitsValueMap[CADModelUnits.Millimeter] = 1.0;
        modelUnitsValueMap[CADModelUnits.Centimeter] = 10.0;
        modelUnitsValueMap[CADModelUnits.Meter] = 1000.0;
        modelUnitsValueMap[CADModelUnits.Kilometer] = 1000000.0;
        modelUnitsValueMap[CADModelUnits.Point] = 0.35277777777777775;
        modelUnitsValueMap[CADModelUnits.Pica] = 4.23;
        modelUnitsValueMap[CADModelUnits.Inch] = 25.4;
        modelUnitsValueMap[CADModelUnits.Foot] = 304.8;
        modelUnitsValueMap[CADModelUnits.Yard] = 914.4;
        modelUnitsValueMap[CADModelUnits.Mile] = 1609000.0;

        // nCount only marks the first pass, so the first entry enumerated seeds dbMinimumDistance.
        // Without that, the starting zero would stay the minimum, because no non-negative distance
        // is strictly below it.
        int nCount = 0;
        double dbMinimumDistance = 0;
        CADModelUnits eClosestModelUnits = 0;

        foreach (KeyValuePair<CADModelUnits, double> kvp in modelUnitsValueMap)
        {
            CADModelUnits eCurrentModelUnits = kvp.Key;
            double dbModelUnitsValue = kvp.Value;

            // Picks the nearest match by absolute difference. A value of 25.0 is 0.4 from Inch and
            // 15 from Centimeter, so Inch wins. A value of 12.0 is 2 from Centimeter and 13.4 from
            // Inch, so Centimeter wins. Zero or any negative value falls to Point, the smallest
            // entry.
            double dbDistance = Math.Abs(dbModelUnitsValue - value);
            // The comparison is strict, so on a tie the unit enumerated first is kept. If value is
            // NaN, every distance is NaN and no comparison succeeds, so the first entry enumerated
            // is returned.
            if (nCount == 0 || dbDistance < dbMinimumDistance)
            {
                eClosestModelUnits = eCurrentModelUnits;
                dbMinimumDistance = dbDistance;
            }
            nCount++;
        }

        return eClosestModelUnits;
    }

    /// <summary>
    /// Forwards to the two-argument ParseRTF overload with null as the second argument.
    /// </summary>
    internal static unsafe string ParseRTF(sbyte* pRTF)
    {
        return ParseRTF(pRTF, null);
    }

    /// <summary>
    /// Reads the pointer stored at the start of a and returns it as an A3DMatrix4x4 address without
    /// dereferencing the matrix.
    /// </summary>
    internal static unsafe A3DMatrix4x4* ReadPointerValue(Block8_16* a) => *(A3DMatrix4x4**)a;

    /// <summary>
    /// This returns true when the two stored pointers differ. IsSameHm is the
    /// equality test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqualHm(Block8_03* a, Block8_03* _Right) => *(void**)a != *(void**)_Right;

    /// <summary>
    /// Copies the pointer-sized word at the start of a into b and returns b so calls can be
    /// chained. CopyHxToHq, CopyHyToHu, CopyMi and CopyMm use the same copy-and-return shape.
    /// </summary>
    internal static unsafe Block8_16* CopyPointerToHl(Block24_108* a, Block8_16* b)
    {
        *(void**)b = *(void**)a;
        return b;
    }

    /// <summary>
    /// Dereferences the node pointer stored in a and returns the address 32 bytes past the start of
    /// that node. a must hold a live node pointer, since the read happens before the offset is
    /// added. HeadNodeHu, HeadNodeHs and HeadNodeHw apply the same 32-byte offset for their node
    /// types.
    /// </summary>
    internal static unsafe Block40_89* HeadNodeHq(Record8Bytes05* a) => (Block40_89*)(*(byte**)a + 32L);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqualHs(ShapeNodeIterator* a, ShapeNodeIterator* _Right) => *(void**)a != *(void**)_Right;

    internal static unsafe Block16_96* HeadNodeHu(Record8Bytes12* a) => (Block16_96*)(*(byte**)a + 32L);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqualHw(HandleNodeIterator* a, HandleNodeIterator* _Right) => *(void**)a != *(void**)_Right;

    /// <summary>
    /// Stores the node returned by ijx for this tree and key into b's first word and returns b.
    /// ConstructHuFromKeyVal does the same with ikb.
    /// </summary>
    internal static unsafe Record8Bytes05* ConstructHqFromKeyVal(ShapeTree* a, Record8Bytes05* b, void** _Keyval)
    {
        *(Record72Bytes01**)b = ijx(a, _Keyval);
        return b;
    }

    internal static unsafe Record8Bytes05* CopyHxToHq(ShapeTree* a, Record8Bytes05* b)
    {
        *(void**)b = *(void**)a;
        return b;
    }

    /// <summary>
    /// Hands the same tree address to ijz under two views, Record16Bytes52 and ShapeOwner.
    /// DestroyHy does the same with ikd for HandleTree.
    /// </summary>
    internal static unsafe void DestroyHx(ShapeTree* a)
    {
        ijz((Record16Bytes52*)a, (ShapeOwner*)a);
    }

    internal static unsafe Record8Bytes12* ConstructHuFromKeyVal(HandleTree* a, Record8Bytes12* b, void** _Keyval)
    {
        *(Record48Bytes04**)b = ikb(a, _Keyval);
        return b;
    }

    internal static unsafe Record8Bytes12* CopyHyToHu(HandleTree* a, Record8Bytes12* b)
    {
        *(void**)b = *(void**)a;
        return b;
    }

    internal static unsafe void DestroyHy(HandleTree* a)
    {
        ikd((Record16Bytes59*)a, (HandleOwner*)a);
    }

    /// <summary>
    /// The NoOp helpers have empty bodies, so calling them changes no memory and no state.
    /// </summary>
    internal static unsafe void NoOpIg(ByteBufferHolder* a) { }

    internal static unsafe void NoOpIk(ByteString* a) { }

    /// <summary>
    /// ReturnSame helpers such as this one hand back their argument unchanged and add no checks.
    /// </summary>
    internal static unsafe Block16_96* ReturnSameHv(Block16_96* _Val) => _Val;

    internal static unsafe Block40_89* ReturnSameHr(Block40_89* _Val) => _Val;

    /// <summary>
    /// Only the address is kept; _Pvector is accepted but not read, so the wrapper records no
    /// owning container. InitHmFromArg, InitMgFromArg, InitMhFromArg, InitMiFromArg and
    /// InitMjFromArg follow the same shape.
    /// </summary>
    internal static unsafe Block8_16* InitHlFromArg(Block8_16* a, A3DMatrix4x4* _Parg, _Container_base0* _Pvector)
    {
        *(A3DMatrix4x4**)a = _Parg;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameHm(Block8_03* a, Block8_03* _Right) => *(void**)a == *(void**)_Right;

    /// <summary>
    /// Moves the stored address forward by 128 bytes in place and returns the same wrapper; for
    /// example, a stored address of 4096 becomes 4224. ReadPointerHm then yields the new address,
    /// and IsSameHm or IsNotEqualHm compare it against another wrapper's stored word.
    /// </summary>
    internal static unsafe Block8_03* AdvanceHm128(Block8_03* a)
    {
        *(long*)a = *(long*)a + 128L;
        return a;
    }

    internal static unsafe A3DMatrix4x4* ReadPointerHm(Block8_03* a) => *(A3DMatrix4x4**)a;

    internal static unsafe Block40_89* HeadNodeHqPtr(Record8Bytes05* a) => (Block40_89*)(*(byte**)a + 32L);

    /// <summary>
    /// Stores _Pnode as the wrapper's only state; _Plist is not read. InitHuFromNode,
    /// InitHsFromNode, InitHwFromNode, InitJfFromNode and InitJgFromNode do the same for their node
    /// types.
    /// </summary>
    internal static unsafe Record8Bytes05* InitHqFromNode(Record8Bytes05* a, Record72Bytes01* _Pnode, Record16Bytes52* _Plist)
    {
        *(Record72Bytes01**)a = _Pnode;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameHs(ShapeNodeIterator* a, ShapeNodeIterator* _Right) => *(void**)a == *(void**)_Right;

    internal static unsafe Block16_96* HeadNodeHuPtr(Record8Bytes12* a) => (Block16_96*)(*(byte**)a + 32L);

    internal static unsafe Record8Bytes12* InitHuFromNode(Record8Bytes12* a, Record48Bytes04* _Pnode, Record16Bytes59* _Plist)
    {
        *(Record48Bytes04**)a = _Pnode;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameHw(HandleNodeIterator* a, HandleNodeIterator* _Right) => *(void**)a == *(void**)_Right;

    internal static unsafe void NoOpDeallocIp(Record16Bytes52* a, Record72Bytes01* _Ptr) { }

    internal static unsafe Record16Bytes52* CastToIp(ShapeTree* a) => (Record16Bytes52*)a;

    internal static unsafe ShapeOwner* CastToIt(ShapeTree* a) => (ShapeOwner*)a;

    internal static unsafe void NoOpDeallocIr(Record16Bytes59* a, Record48Bytes04* _Ptr) { }

    internal static unsafe Record16Bytes59* CastToIr(HandleTree* a) => (Record16Bytes59*)a;

    internal static unsafe HandleOwner* CastToIu(HandleTree* a) => (HandleOwner*)a;

    internal static unsafe ByteAllocator* CastToIw(Block32_48* a) => (ByteAllocator*)a;

    internal static unsafe void NoOpDestroyBxty(ByteString._Bxty* a) { }

    internal static unsafe void NoOpSwapHm(Block8_03* a, Block8_03* _Right) { }

    internal static unsafe Block8_03* InitHmFromArg(Block8_03* a, A3DMatrix4x4* _Parg, _Container_base0* _Pvector)
    {
        *(A3DMatrix4x4**)a = _Parg;
        return a;
    }

    internal static unsafe Block40_89* HeadNodeHs(ShapeNodeIterator* a) => (Block40_89*)(*(byte**)a + 32L);

    internal static unsafe ShapeNodeIterator* InitHsFromNode(ShapeNodeIterator* a, Record72Bytes01* _Pnode, Record16Bytes52* _Plist)
    {
        *(Record72Bytes01**)a = _Pnode;
        return a;
    }

    internal static unsafe Block16_96* HeadNodeHw(HandleNodeIterator* a) => (Block16_96*)(*(byte**)a + 32L);

    internal static unsafe HandleNodeIterator* InitHwFromNode(HandleNodeIterator* a, Record48Bytes04* _Pnode, Record16Bytes59* _Plist)
    {
        *(Record48Bytes04**)a = _Pnode;
        return a;
    }

    internal static unsafe ShapeOwner* CastToItFromIx(ShapeTreeBase* a) => (ShapeOwner*)a;

    /// <summary>
    /// Writes the node returned by ikr, called on the owner view of this tree, into the tree's
    /// first word. SetHyToRootIu does the same with iks.
    /// </summary>
    internal static unsafe void SetHxToRootIt(ShapeTree* a) => *(Record72Bytes01**)a = ikr((ShapeOwner*)a);

    internal static unsafe HandleOwner* CastToIuFromIy(HandleTreeBase* a) => (HandleOwner*)a;

    internal static unsafe void SetHyToRootIu(HandleTree* a) => *(Record48Bytes04**)a = iks((HandleOwner*)a);

    /// <summary>
    /// Returns the pointer whose pointee is larger, not the larger value itself. On a tie _Left
    /// wins, so if both point at 7 the caller gets _Left back.
    /// </summary>
    internal static unsafe ulong* MaxUlongPointer(ulong* _Left, ulong* _Right)
    {
        ulong* _Last;

        if (*_Left >= *_Right)
        {
            _Last = _Left;
        }
        else
        {
            _Last = _Right;
        }
        return _Last;
    }

    internal static unsafe ByteAllocator* CastToIwFromIg(ByteBufferHolder* a) => (ByteAllocator*)a;

    internal static unsafe void AssignByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe sbyte* CopyBytes(sbyte* _First1, sbyte* _First2, ulong _Count) => (sbyte*)memmove(_First1, _First2, _Count);

    internal static unsafe Record8Bytes19* InitJfFromNode(Record8Bytes19* a, Record72Bytes01* _Pnode, Record16Bytes52* _Plist)
    {
        *(Record72Bytes01**)a = _Pnode;
        return a;
    }

    internal static unsafe Record8Bytes26* InitJgFromNode(Record8Bytes26* a, Record48Bytes04* _Pnode, Record16Bytes59* _Plist)
    {
        *(Record48Bytes04**)a = _Pnode;
        return a;
    }

    internal static unsafe Block24_30* ReturnSameJj(Block24_30* _Val) => _Val;

    internal static unsafe Block32_48* ReturnSameHg(Block32_48* _Val) => _Val;

    internal static unsafe ByteAllocator* ReturnSameIw(ByteAllocator* _Arg) => _Arg;

    internal static unsafe Block16_96* ReturnSameHvPtr(Block16_96* _Val) => _Val;

    internal static unsafe Block40_89* ReturnSameHrPtr(Block40_89* _Val) => _Val;

    internal static unsafe Record16Bytes52* ReturnSameIp(Record16Bytes52* _Val) => _Val;

    internal static unsafe Record16Bytes59* ReturnSameIr(Record16Bytes59* _Val) => _Val;

    internal static unsafe void NoOpReleaseBytePtr(sbyte** _Obj) { }

    internal static unsafe void NoOpSwapIw(ByteAllocator* _Left, ByteAllocator* _Right) { }

    internal static unsafe sbyte* ReturnSameBytePtr(sbyte* _Ptr) => _Ptr;

    internal static unsafe ByteString* ReturnSameIk(ByteString* _Val) => _Val;

    internal static unsafe ByteString* ReturnSameIkAlt(ByteString* _Val) => _Val;

    internal static unsafe void DestroyJo(Record16Bytes29* a) => iln((NodeReleaseBlock*)a);

    internal static unsafe Record16Bytes52* CastToIpAlt(ShapeTree* a) => (Record16Bytes52*)a;

    internal static unsafe Record72Bytes01* AllocateNodes72(ShapeOwner* a, ulong _Count)
    {
        // Counts above this limit are sent to ifn before any multiplication happens. MaxCountIt
        // and MaxCountIt2 report the same limit, and ScaleCount72 checks it too.
        if (_Count > 256204778801521550ul)
        {
            ifn();
        }

        // Each element takes 72 bytes, and the resulting size picks the route. Sixty nodes make
        // 4320 bytes, at or above 4096, so idw allocates them. Two nodes make 144 bytes and go to
        // NativeNew. A count of zero returns null without calling either.
        ulong _Ty_size = _Count * 72ul;
        void* _Ptr;

        if (_Ty_size >= 4096ul)
        {
            _Ptr = idw(_Ty_size);
        }
        else if (_Ty_size != 0ul)
        {
            _Ptr = NativeNew(_Ty_size);
        }
        else
        {
            _Ptr = null;
        }

        return (Record72Bytes01*)_Ptr;
    }

    internal static unsafe Record16Bytes59* CastToIrAlt(HandleTree* a) => (Record16Bytes59*)a;

    /// <summary>
    /// Follows the same shape as AllocateNodes72, with 48-byte elements and the limit that
    /// MaxCountIu returns. For example, 100 nodes make 4800 bytes and use idw, while 85 nodes make
    /// 4080 bytes and use NativeNew.
    /// </summary>
    internal static unsafe Record48Bytes04* AllocateNodes48(HandleOwner* a, ulong _Count)
    {
        if (_Count > 384307168202282325ul)
        {
            ifn();
        }

        ulong _Ty_size = _Count * 48ul;
        void* _Ptr;

        if (_Ty_size >= 4096ul)
        {
            _Ptr = idw(_Ty_size);
        }
        else if (_Ty_size != 0ul)
        {
            _Ptr = NativeNew(_Ty_size);
        }
        else
        {
            _Ptr = null;
        }

        return (Record48Bytes04*)_Ptr;
    }

    internal static unsafe ulong MaxSizeHg(Block32_48* a) => 9223372036854775807ul;

    /// <summary>
    /// Unlike the element allocators, this one applies no count limit, in line with MaxSizeIw
    /// reporting ulong.MaxValue. _Count is already a byte count, so 4096 goes to idw, 4095 goes to
    /// NativeNew, and 0 gives null.
    /// </summary>
    internal static unsafe sbyte* AllocateBytes(ByteAllocator* a, ulong _Count)
    {
        void* _Ptr;

        if (_Count >= 4096ul)
        {
            _Ptr = idw(_Count);
        }
        else if (_Count != 0ul)
        {
            _Ptr = NativeNew(_Count);
        }
        else
        {
            _Ptr = null;
        }

        return (sbyte*)_Ptr;
    }

    internal static unsafe ByteAllocator* ReturnSameIwPtr(ByteAllocator* a) => a;

    internal static unsafe void DestroyJs(Record16Bytes44* a) => iln((NodeReleaseBlock*)a);

    internal static unsafe void DestroyJt(Record16Bytes37* a) => ilo((ListReleaseBlock*)a);

    /// <summary>
    /// These fixed counts are the same limits checked in AllocateNodes72 and AllocateNodes48; a is
    /// not read.
    /// </summary>
    internal static unsafe ulong MaxCountIt(ShapeTree* a) => 256204778801521550ul;

    internal static unsafe ulong MaxCountIu(HandleTree* a) => 384307168202282325ul;

    internal static unsafe ByteAllocator* CastToIwAlt(Block32_48* a) => (ByteAllocator*)a;

    internal static unsafe ByteString._Bxty* ReturnSameBxty(ByteString._Bxty* a) => a;

    internal static unsafe ulong MaxSizeIw(ByteAllocator* allocator) => ulong.MaxValue;

    internal static unsafe ShapeOwner* CastToItAlt(ShapeTree* a) => (ShapeOwner*)a;

    internal static unsafe ulong MaxCountIt2(ShapeOwner* owner) => 256204778801521550ul;

    internal static unsafe HandleOwner* CastToIuAlt(HandleTree* a) => (HandleOwner*)a;

    internal static unsafe ulong MaxCountIu2(HandleOwner* owner) => 384307168202282325ul;

    internal static unsafe ByteAllocator* CastToIwAlt2(ByteBufferHolder* a) => (ByteAllocator*)a;

    internal static unsafe ShapeOwner* CastToItAlt2(ShapeTreeBase* a) => (ShapeOwner*)a;

    internal static unsafe HandleOwner* CastToIuAlt2(HandleTreeBase* a) => (HandleOwner*)a;

    internal static unsafe A3DVector2dData* ReturnSameVector2d(A3DVector2dData* _Arg) => _Arg;

    /// <summary>
    /// Returns the old node pointer held in *_Val after overwriting it with *_New_val.
    /// ExchangeIqPointer behaves the same way. The FromVoid variants do likewise, but reinterpret
    /// the void pointer as the node type.
    /// </summary>
    internal static unsafe Record72Bytes01* ExchangeIoPointer(Record72Bytes01** _Val, Record72Bytes01** _New_val)
    {
        Record72Bytes01* _Result = *_Val;
        *_Val = *_New_val;
        return _Result;
    }

    /// <summary>
    /// Releases the pointer through delete with a fixed size of 72 bytes, one node's worth; _Al is
    /// not consulted. DeallocateNodes48A and DeallocateNodes48B match each other and pass 48
    /// instead.
    /// </summary>
    internal static unsafe void DeallocateNodes72(ShapeOwner* _Al, Record72Bytes01* _Ptr)
    {
        void* _Vptr;

        _Vptr = _Ptr;
        delete(_Vptr, 72ul);
    }

    internal static unsafe Record48Bytes04* ExchangeIqPointer(Record48Bytes04** _Val, Record48Bytes04** _New_val)
    {
        Record48Bytes04* _Result = *_Val;
        *_Val = *_New_val;
        return _Result;
    }

    internal static unsafe void DeallocateNodes48A(HandleOwner* _Al, Record48Bytes04* _Ptr)
    {
        void* _Vptr;

        _Vptr = _Ptr;
        delete(_Vptr, 48ul);
    }

    internal static unsafe void DeallocateNodes48B(HandleOwner* _Al, Record48Bytes04* _Ptr)
    {
        void* _Vptr;

        _Vptr = _Ptr;
        delete(_Vptr, 48ul);
    }

    internal static unsafe void AssignBytePtr(sbyte** _Obj, sbyte** a)
    {
        *_Obj = *a;
    }

    internal static unsafe void AssignIoPtr(Record72Bytes01** _Obj, Record72Bytes01** a)
    {
        *_Obj = *a;
    }

    internal static unsafe void AssignIqPtr(Record48Bytes04** _Obj, Record48Bytes04** a)
    {
        *_Obj = *a;
    }

    internal static unsafe void NoOpDestroyIqPtr(Record48Bytes04** _Obj) { }

    internal static unsafe void NoOpDeallocIu(HandleOwner* _Al, Block16_96* _Ptr) { }

    internal static unsafe Record48Bytes04* ExchangeIqFromVoid(Record48Bytes04** _Val, void** _New_val)
    {
        Record48Bytes04* _Result = *_Val;
        *_Val = (Record48Bytes04*)(*_New_val);
        return _Result;
    }

    internal static unsafe void NoOpDestroyIoPtr(Record72Bytes01** _Obj) { }

    internal static unsafe Record72Bytes01* ExchangeIoFromVoid(Record72Bytes01** _Val, void** _New_val)
    {
        Record72Bytes01* _Result = *_Val;
        *_Val = (Record72Bytes01*)(*_New_val);
        return _Result;
    }

    internal static unsafe Record16Bytes52* ReturnSameIpPtr(Record16Bytes52* _Val) => _Val;

    /// <summary>
    /// Performs the same limit check as AllocateNodes72 and returns the byte size without
    /// allocating anything; a count of 3 yields 216.
    /// </summary>
    internal static ulong ScaleCount72(ulong _Count)
    {
        if (_Count > 256204778801521550ul)
        {
            ifn();
        }

        return _Count * 72ul;
    }

    internal static unsafe Record16Bytes59* ReturnSameIrPtr(Record16Bytes59* _Val) => _Val;

    /// <summary>
    /// Cast helpers like this one return the same address under another struct type. Nothing is
    /// read or checked, so the memory passed in must already be laid out as the target type
    /// expects.
    /// </summary>
    internal static unsafe NodeCursor* CastToCx(ShapeTree* a) => (NodeCursor*)a;

    internal static unsafe ShapeOwner* ReturnSameIt(ShapeOwner* a) => a;

    internal static unsafe NodeCursor* CastToCxHy(HandleTree* a) => (NodeCursor*)a;

    internal static unsafe HandleOwner* ReturnSameIu(HandleOwner* a) => a;

    internal static unsafe NodeCursor* CastToCxJm(CursorSourceA* a) => (NodeCursor*)a;

    internal static unsafe NodeCursor* CastToCxJn(CursorSourceB* a) => (NodeCursor*)a;

    internal static unsafe void** CastToVoidPtrPtr(Block40_89* _Val) => (void**)_Val;

    internal static unsafe Record72Bytes01** ReturnSameIoPtr(Record72Bytes01** _Arg) => _Arg;

    internal static unsafe void AssignIoPtrAlt(Record72Bytes01** _Obj, Record72Bytes01** a)
    {
        *_Obj = *a;
    }

    internal static unsafe Record72Bytes01** ReturnSameIoPtr2(Record72Bytes01** _Arg) => _Arg;

    internal static unsafe void** CastToVoidPtrPtrHv(Block16_96* _Val) => (void**)_Val;

    internal static unsafe Record48Bytes04** ReturnSameIqPtr(Record48Bytes04** _Arg) => _Arg;

    internal static unsafe void AssignIqPtrAlt(Record48Bytes04** _Obj, Record48Bytes04** a)
    {
        *_Obj = *a;
    }

    internal static unsafe Record48Bytes04** ReturnSameIqPtr2(Record48Bytes04** _Arg) => _Arg;

    internal static unsafe sbyte** ReturnSameBytePtrPtr(sbyte** _Val) => _Val;

    internal static unsafe sbyte** ReturnSameBytePtrPtr2(sbyte** _Arg) => _Arg;

    internal static unsafe Record72Bytes01** ReturnSameIoPtr3(Record72Bytes01** _Val) => _Val;

    internal static unsafe Record48Bytes04** ReturnSameIqPtr3(Record48Bytes04** _Val) => _Val;

    internal static unsafe Record72Bytes01** ReturnSameIoPtr4(Record72Bytes01** _Arg) => _Arg;

    internal static unsafe Record48Bytes04** ReturnSameIqPtr4(Record48Bytes04** _Arg) => _Arg;

    internal static ulong ReturnSameLength(ulong _Len) => _Len;

    /// <summary>
    /// Returns bun, the use-callbacks flag that SetstbUseCallbacks writes. The U1 attribute makes
    /// the bool cross the native boundary as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetstbUseCallbacks() => bun;

    internal static void SetstbUseCallbacks([MarshalAs(UnmanagedType.U1)] bool UseCallBack)
    {
        bun = UseCallBack;
    }

    /// <summary>
    /// Reports the bum flag; unlike the neighbouring flags, it has a getter here and no setter.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetstbCallbacksInitialized() => bum;

    /// <summary>
    /// bul holds a raw pointer, and the setter stores that pointer rather than the box data. The
    /// pointed-to data must therefore stay valid for as long as callers of GetstpsBoundingBox use
    /// it.
    /// </summary>
    internal static unsafe A3DBoundingBoxData* GetstpsBoundingBox() => bul;

    internal static unsafe void SetstpsBoundingBox(A3DBoundingBoxData* sBoudingBoxData)
    {
        bul = sBoudingBoxData;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetstbDraw3D() => buk;

    internal static void SetstbDraw3D([MarshalAs(UnmanagedType.U1)] bool bDraw3D)
    {
        buk = bDraw3D;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetstbDrawMarkups() => buj;

    internal static void SetstbDrawMarkups([MarshalAs(UnmanagedType.U1)] bool bDrawMarkups)
    {
        buj = bDrawMarkups;
    }
    /// <summary>
    /// buh works as a counter that each pop decrements by one. Adding 4294967295 to a uint wraps
    /// around and equals subtracting 1, so 3 becomes 2. The greater-than-zero check stops a pop at
    /// 0 from wrapping to uint.MaxValue.
    /// </summary>
    internal static void stPopMatrix()
    {
        if (buh > 0u)
        {
            buh = buh + 4294967295u;
        }
    }

    /// <summary>
    /// This and the other OpenGL_ callbacks with empty bodies return at once, drawing nothing and
    /// leaving buh and the flags untouched.
    /// </summary>
    internal static void OpenGL_PushMatrix() { }

    internal static void OpenGL_PopMatrix() { }

    internal static unsafe void OpenGL_MultMatrix(double* adMatrix) { }

    internal static unsafe void OpenGL_Begin(A3DEDrawBeginEndType eType, sbyte* pcName, uint uiTrianglesCount) { }

    internal static void OpenGL_End(A3DEDrawBeginEndType eType) { }

    /// <summary>
    /// Of all its arguments, only auIndiceTrianglePerFace is used. It is handed to iov, the same
    /// call DestroyKo makes on a StateBlock.
    /// </summary>
    internal static unsafe void OpenGL_Triangle(double* pasNormals, uint _Unused_param_0001, double* pasPoints, uint _Unused_param_0003, StateBlock* auIndiceTrianglePerFace, [MarshalAs(UnmanagedType.U1)] bool bIsTexture)
    {
        iov(auIndiceTrianglePerFace);
    }

    internal static unsafe void OpenGL_Color(double* a_adRGB) { }

    internal static unsafe void OpenGL_Material(A3DEDrawMaterialType eType, double* pdValues, uint uiSize) { }

    internal static unsafe void OpenGL_Point(double* pdPoints, uint uiPointSize) { }

    internal static unsafe void OpenGL_Font(A3DFontKeyData* psFontKeyData) { }

    internal static unsafe void OpenGL_MarkupTriangle(double* pdPoints, uint uiPointSize) { }

    internal static unsafe void OpenGL_PolyLine(double* pdPoints, uint uiPointSize) { }

    internal static unsafe void DestroyKo(StateBlock* a) => iov(a);

    internal static unsafe UIntBuffer* CastToKp(StateBlock* a) => (UIntBuffer*)a;

    internal static unsafe void NoOpRangeKo(StateBlock* a, uint* _First, uint* _Last) { }

    internal static unsafe UIntBuffer* CastToKpAlt(UIntBufferRef* a) => (UIntBuffer*)a;
    internal static unsafe void NoOpRangeKp(uint* _First, uint* _Last, UIntBuffer* _Al) { }

    /// <summary>
    /// Returns kA3DTypeUnknown for any connector without reading a.
    /// </summary>
    internal static unsafe A3DEEntityType GetInvalidEntityType(A3DConnector* a) => A3DEEntityType.kA3DTypeUnknown;

    internal static unsafe ByteAllocator* ReturnFirstIw(ByteAllocator* a, ByteAllocator* _Al) => a;

    internal static unsafe ByteAllocator* ReturnSameIwPtr2(ByteAllocator* _Arg) => _Arg;

    /// <summary>
    /// Tests only the first byte at a; any nonzero value counts as true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReadBoolFlag(A3DMarkupTessDataConnectorCreator* a) => *(byte*)a != 0;

    /// <summary>
    /// Moves the stored address forward eight bytes in place, which is one double, so
    /// ReadDoublePointerMg then returns the next element. AdvanceMh8 does the same for the Mh
    /// wrapper. AdvanceMi8 and AdvanceMj8 step text-entry pointer arrays by the same eight bytes.
    /// </summary>
    internal static unsafe Block8_24* AdvanceMg8(Block8_24* a)
    {
        *(long*)a = *(long*)a + 8L;
        return a;
    }

    internal static unsafe double* ReadDoublePointerMg(Block8_24* a) => *(double**)a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqualMh(Block8_11* a, Block8_11* _Right) => *(void**)a != *(void**)_Right;

    internal static unsafe Block8_17* AdvanceMi8(Block8_17* a)
    {
        *(long*)a = *(long*)a + 8L;
        return a;
    }

    internal static unsafe A3DPMITextEntry** ReadTextEntryPointerMi(Block8_17* a) => *(A3DPMITextEntry***)a;

    /// <summary>
    /// Compares the two stored words as unsigned 64-bit numbers, so it orders the wrappers by
    /// address.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLessMj(Block8_04* a, Block8_04* _Right) => *(ulong*)a < *(ulong*)_Right;

    /// <summary>
    /// Reads the first word of a as the array start; adding _Pos then advances by whole pointer
    /// elements, so a _Pos of 3 yields the fourth slot. IndexDoubleAt does the same over doubles.
    /// </summary>
    internal static unsafe A3DMarkupTessConnector** IndexConnectorPointer(Block24_107* a, ulong _Pos) => *(A3DMarkupTessConnector***)a + _Pos;

    /// <summary>
    /// PushConnector forwards to iry, while AppendConnector below forwards to isa; both receive the
    /// value by address.
    /// </summary>
    internal static unsafe void PushConnector(Block24_107* a, A3DMarkupTessConnector** _Val)
    {
        iry(a, _Val);
    }

    internal static unsafe void AppendConnector(Block24_107* a, A3DMarkupTessConnector** _Val)
    {
        isa(a, _Val);
    }

    internal static unsafe Block8_17* CopyMi(Block24_109* a, Block8_17* b)
    {
        *(void**)b = *(void**)a;
        return b;
    }

    internal static unsafe void PushTextEntry(Block24_109* a, A3DPMITextEntry** _Val)
    {
        isg(a, _Val);
    }

    internal static unsafe void DestroyMk(Block24_109* a) => ito(a);

    internal static unsafe void PushInt(Block24_120* a, int* _Val)
    {
        isn(a, _Val);
    }

    internal static unsafe void DestroyMl(Block24_120* a) => itr(a);

    internal static unsafe double* IndexDoubleAt(Block24_118* a, ulong _Pos) => *(double**)a + _Pos;

    internal static unsafe Block8_24* CopyMm(Block24_118* a, Block8_24* b)
    {
        *(void**)b = *(void**)a;
        return b;
    }

    internal static unsafe void PushDouble(Block24_118* a, double* _Val)
    {
        isy(a, _Val);
    }

    internal static unsafe void DestroyMm(Block24_118* a) => itu(a);

    internal static unsafe Block8_24* InitMgFromArg(Block8_24* a, double* _Parg, _Container_base0* _Pvector)
    {
        *(double**)a = _Parg;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsEqualMhAlt(Block8_11* a, Block8_11* _Right) => *(void**)a == *(void**)_Right;

    internal static unsafe Block8_11* AdvanceMh8(Block8_11* a)
    {
        *(long*)a = *(long*)a + 8L;
        return a;
    }

    internal static unsafe double* ReadDoublePointerMh(Block8_11* a) => *(double**)a;

    internal static unsafe Block8_17* InitMiFromArg(Block8_17* a, A3DPMITextEntry** _Parg, _Container_base0* _Pvector)
    {
        *(A3DPMITextEntry***)a = _Parg;
        return a;
    }

    internal static unsafe void NoOpSwapMj(Block8_04* a, Block8_04* _Right) { }

    internal static unsafe Block8_04* AdvanceMj8(Block8_04* a)
    {
        *(long*)a = *(long*)a + 8L;
        return a;
    }

    internal static unsafe A3DPMITextEntry** ReadTextEntryPointerMj(Block8_04* a) => *(A3DPMITextEntry***)a;

    internal static unsafe AllocatorRef* CastToMn(Block24_107* a) => (AllocatorRef*)a;

    internal static unsafe void NoOpRangeMf(Block24_107* a, A3DMarkupTessConnector** _First, A3DMarkupTessConnector** _Last) { }

    internal static unsafe IteratorRef* CastToMo(Block24_109* a) => (IteratorRef*)a;

    internal static unsafe void NoOpRangeMk(Block24_109* a, A3DPMITextEntry** _First, A3DPMITextEntry** _Last) { }

    internal static unsafe VectorRef* CastToMp(Block24_120* a) => (VectorRef*)a;

    internal static unsafe void NoOpRangeMl(Block24_120* a, int* _First, int* _Last) { }

    internal static unsafe AllocatorPointer* CastToMq(Block24_118* a) => (AllocatorPointer*)a;

    internal static unsafe void NoOpRangeMm(Block24_118* a, double* _First, double* _Last) { }

    internal static unsafe void NoOpSwapMh(Block8_11* a, Block8_11* _Right) { }

    internal static unsafe Block8_11* InitMhFromArg(Block8_11* a, double* _Parg, _Container_base0* _Pvector)
    {
        *(double**)a = _Parg;
        return a;
    }

    internal static unsafe Block8_04* InitMjFromArg(Block8_04* a, A3DPMITextEntry** _Parg, _Container_base0* _Pvector)
    {
        *(A3DPMITextEntry***)a = _Parg;
        return a;
    }

    internal static unsafe AllocatorRef* CastToMnAlt(ListNodeRef* a) => (AllocatorRef*)a;

    internal static unsafe IteratorRef* CastToMoAlt(ListIteratorBase* a) => (IteratorRef*)a;
    internal static unsafe void NoOpRangeMkAlt(Block24_109* a, A3DPMITextEntry** _First, A3DPMITextEntry** _Last) { }

    internal static unsafe VectorRef* CastToMpAlt(ListBase* a) => (VectorRef*)a;
    internal static unsafe void NoOpRangeMlAlt(Block24_120* a, int* _First, int* _Last) { }

    internal static unsafe AllocatorPointer* CastToMqAlt(ListAllocator* a) => (AllocatorPointer*)a;
    internal static unsafe void NoOpRangeMmAlt(Block24_118* a, double* _First, double* _Last) { }

    internal static unsafe A3DMarkupTessConnector** ReturnSameConnectorPtr(A3DMarkupTessConnector** _Arg) => _Arg;

    internal static unsafe A3DMarkupTessConnector** ReturnSameConnectorPtrAlt(A3DMarkupTessConnector** _Arg) => _Arg;

    internal static unsafe A3DMarkupTessConnector** ReturnSameConnectorPtrAlt2(A3DMarkupTessConnector** _Ptr) => _Ptr;

    /// <summary>
    /// The allocator argument is ignored, and the pointer at a is written into *_Ptr.
    /// AssignConnectorPtrAlt, AssignTextEntryPtr, AssignIntAt and AssignDoubleAt have the same
    /// shape.
    /// </summary>
    internal static unsafe void AssignConnectorPtr(AllocatorRef* _Unused_param_0001, A3DMarkupTessConnector** _Ptr, A3DMarkupTessConnector** a)
    {
        *_Ptr = *a;
    }

    internal static unsafe A3DMarkupTessConnector** ReturnSameConnectorPtrAlt3(A3DMarkupTessConnector** _Arg) => _Arg;

    internal static unsafe void AssignConnectorPtrAlt(AllocatorRef* _Unused_param_0001, A3DMarkupTessConnector** _Ptr, A3DMarkupTessConnector** a)
    {
        *_Ptr = *a;
    }

    internal static unsafe Block24_31* ReturnSameMw(Block24_31* _Val) => _Val;

    internal static unsafe A3DPMITextEntry** ReturnSameTextEntryPtr(A3DPMITextEntry** _Arg) => _Arg;

    internal static unsafe A3DPMITextEntry** ReturnSameTextEntryPtrAlt(A3DPMITextEntry** _Arg) => _Arg;

    internal static unsafe A3DPMITextEntry** ReturnSameTextEntryPtrAlt2(A3DPMITextEntry** _Ptr) => _Ptr;

    internal static unsafe void AssignTextEntryPtr(IteratorRef* _Unused_param_0001, A3DPMITextEntry** _Ptr, A3DPMITextEntry** a)
    {
        *_Ptr = *a;
    }

    internal static unsafe int* ReturnSameIntPtr(int* _Arg) => _Arg;

    internal static unsafe int* ReturnSameIntPtrAlt(int* _Arg) => _Arg;

    internal static unsafe int* ReturnSameIntPtrAlt2(int* _Ptr) => _Ptr;

    internal static unsafe void AssignIntAt(VectorRef* _Unused_param_0001, int* _Ptr, int* a)
    {
        *_Ptr = *a;
    }

    internal static unsafe Block24_40* ReturnSameMz(Block24_40* _Val) => _Val;

    internal static unsafe double* ReturnSameDoublePtr(double* _Arg) => _Arg;

    internal static unsafe double* ReturnSameDoublePtrAlt(double* _Ptr) => _Ptr;

    internal static unsafe void AssignDoubleAt(AllocatorPointer* _Unused_param_0001, double* _Ptr, double* a)
    {
        *_Ptr = *a;
    }

    /// <summary>
    /// These range helpers have empty bodies, so any range passed in is returned from without
    /// freeing or destroying anything.
    /// </summary>
    internal static unsafe void DeallocateTextEntries(A3DPMITextEntry** _First, A3DPMITextEntry** _Last, IteratorRef* _Al) { }

    internal static unsafe void DeallocateInts(int* _First, int* _Last, VectorRef* _Al) { }

    internal static unsafe void DeallocateDoubles(double* _First, double* _Last, AllocatorPointer* _Al) { }

    internal static unsafe void DestroyConnectorRange(Block24_107* a, A3DMarkupTessConnector** _First, A3DMarkupTessConnector** _Last) { }

    internal static unsafe ulong MaxCountMf(Block24_107* a) => 2305843009213693951ul;

    /// <summary>
    /// Checks the limit that MaxCountMf returns, then sizes each connector slot at 8 bytes. 512
    /// slots make exactly 4096 bytes and take the idw route, because the comparison is inclusive.
    /// 511 slots make 4088 bytes and use NativeNew.
    /// </summary>
    internal static unsafe A3DMarkupTessConnector** AllocateConnectors(AllocatorRef* a, ulong _Count)
    {
        if (_Count > 2305843009213693951ul)
        {
            ifn();
        }

        ulong _Ty_size = _Count * 8ul;
        void* _Ptr;

        if (_Ty_size >= 4096ul)
        {
            _Ptr = idw(_Ty_size);
        }
        else if (_Ty_size != 0ul)
        {
            _Ptr = NativeNew(_Ty_size);
        }
        else
        {
            _Ptr = null;
        }

        return (A3DMarkupTessConnector**)_Ptr;
    }

    internal static unsafe ulong MaxCountMk(Block24_109* a) => 2305843009213693951ul;

    /// <summary>
    /// Uses the same sizing as AllocateConnectors with the limit from MaxCountMk; for example, 600
    /// entries make 4800 bytes and use idw.
    /// </summary>
    internal static unsafe A3DPMITextEntry** AllocateTextEntries(IteratorRef* a, ulong _Count)
    {
        if (_Count > 2305843009213693951ul)
        {
            ifn();
        }

        ulong _Ty_size = _Count * 8ul;
        void* _Ptr;

        if (_Ty_size >= 4096ul)
        {
            _Ptr = idw(_Ty_size);
        }
        else if (_Ty_size != 0ul)
        {
            _Ptr = NativeNew(_Ty_size);
        }
        else
        {
            _Ptr = null;
        }

        return (A3DPMITextEntry**)_Ptr;
    }

    internal static unsafe IteratorRef* ReturnSameMo(IteratorRef* a) => a;

    internal static unsafe ulong MaxCountMl(Block24_120* a) => 4611686018427387903ul;

    /// <summary>
    /// Ints take 4 bytes each, and the limit from MaxCountMl is checked first. Then 1024 ints make
    /// 4096 bytes and go to idw, while 1023 make 4092 bytes and go to NativeNew.
    /// </summary>
    internal static unsafe int* AllocateInts(VectorRef* a, ulong _Count)
    {
        if (_Count > 4611686018427387903ul)
        {
            ifn();
        }

        ulong _Ty_size = _Count * 4ul;
        void* _Ptr;

        if (_Ty_size >= 4096ul)
        {
            _Ptr = idw(_Ty_size);
        }
        else if (_Ty_size != 0ul)
        {
            _Ptr = NativeNew(_Ty_size);
        }
        else
        {
            _Ptr = null;
        }

        return (int*)_Ptr;
    }

    internal static unsafe VectorRef* ReturnSameMp(VectorRef* a) => a;
}
