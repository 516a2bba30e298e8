/*
 * Provides the low-level element helpers behind native-layout containers, all static and working
 * only on memory handed in by the caller. For each element size there is a count limit, an
 * allocator that turns a count into bytes and picks a path, and byte-size helpers that repeat the
 * same check. Copies into raw storage go to lrb, lrd, lrh, lrr or lrk. Single nodes are released
 * with delete using their fixed size. The rest are pointer exchanges, 8-byte link assignments, and
 * reinterpreting casts between allocator views that read or move no data. Every count limit is the
 * largest count whose byte size, count times element size, still fits in a ulong.
 */
using System.Runtime.InteropServices;
using App.NativeLayouts;
using JalriLor;

internal partial class Module1
{
    /// <summary>
    /// Returns the pointer it is given, and no PRCRepItem is read or copied; many of the
    /// Get...Pointer and Get...Value helpers below pass their argument through in the same way.
    /// </summary>
    internal static unsafe PRCRepItem* GetRepItemPointer(PRCRepItem* _Ptr) => _Ptr;

    internal static unsafe byte* GetBytePointer(byte* _Arg) => _Arg;

    internal static unsafe byte* GetBytePointerCopy(byte* _Arg) => _Arg;

    /// <summary>
    /// Copies the single byte at source into _Ptr, overwriting what was there.
    /// </summary>
    internal static unsafe void CopyByte(cm* allocator, byte* _Ptr, byte* source) => *_Ptr = *source;

    internal static unsafe Block24_35* GetPointerSame(Block24_35* _Val) => _Val;

    internal static unsafe CopiedFaceData* GetCopiedFaceDataPointer(CopiedFaceData* _Arg) => _Arg;

    internal static unsafe CopiedFaceData* GetCopiedFaceDataPointerCopy(CopiedFaceData* _Ptr) => _Ptr;

    internal static unsafe Block24_43* GetPointerSame2(Block24_43* _Val) => _Val;

    internal static unsafe Block24_124* GetNodePointer(Block24_124* _Arg) => _Arg;

    internal static unsafe Block24_124* GetNodePointerCopy(Block24_124* _Ptr) => _Ptr;

    /// <summary>
    /// Hands the element copy to hqy with the destination first and the source second, the same
    /// order the primitive Copy helpers use.
    /// </summary>
    internal static unsafe void CopyNode(aew* allocator, Block24_124* _Ptr, Block24_124* source) => hqy(_Ptr, source);

    internal static unsafe Block24_37* GetValueSame(Block24_37* _Val) => _Val;

    internal static unsafe Block24_115* GetValueSame2(Block24_115* _Val) => _Val;

    internal static unsafe SlotCandidate* GetSlotCandidatePointer(SlotCandidate* _Arg) => _Arg;

    internal static unsafe SlotCandidate* GetSlotCandidatePointerCopy(SlotCandidate* _Ptr) => _Ptr;

    internal static unsafe uint* GetUintPointer(uint* _Arg) => _Arg;

    internal static unsafe uint* GetUintPointerCopy(uint* _Arg) => _Arg;

    /// <summary>
    /// Moves the four bytes through an int view, which keeps the bit pattern, so a uint above
    /// int.MaxValue such as 0xFFFFFFFF arrives unchanged.
    /// </summary>
    internal static unsafe void CopyUint(um* allocator, uint* _Ptr, uint* source) => *(int*)_Ptr = *(int*)source;

    internal static unsafe double* GetDoublePointer(double* _Arg) => _Arg;

    internal static unsafe double* GetDoublePointerCopy(double* _Arg) => _Arg;

    internal static unsafe void CopyDouble(AllocatorPointer* allocator, double* _Ptr, double* source) => *_Ptr = *source;

    internal static unsafe A3DEEntityType* GetEntityTypePointer(A3DEEntityType* _Arg) => _Arg;

    internal static unsafe A3DEEntityType* GetEntityTypePointerCopy(A3DEEntityType* _Arg) => _Arg;

    /// <summary>
    /// Copies the enum through a 4-byte int view, matching the 4 bytes per element that
    /// AllocateEntityTypeArray reserves.
    /// </summary>
    internal static unsafe void CopyEntityType(zh* allocator, A3DEEntityType* _Ptr, A3DEEntityType* source) => *(int*)_Ptr = *(int*)source;

    internal static unsafe void** GetVoidPointerPointer(void** _Arg) => _Arg;

    internal static unsafe Block24_47* GetValuePointer(Block24_47* _Val) => _Val;

    /// <summary>
    /// Moves the stored pointer as one 8-byte value, the same slot width AllocateDoubleArray uses
    /// for each double* element.
    /// </summary>
    internal static unsafe void CopyVoidPointer(CopyContext* context, void** _Ptr, void** source) => *(long*)_Ptr = *(long*)source;

    internal static unsafe Block24_93* GetAdapterValue(Block24_93* _Val) => _Val;

    internal static unsafe Block32_85* GetBufferValue(Block32_85* _Val) => _Val;

    internal static unsafe Block24_91* GetLinkValue(Block24_91* _Val) => _Val;

    internal static unsafe Block32_94* GetCountValue(Block32_94* _Val) => _Val;

    internal static unsafe Block16_88* GetFlagValue(Block16_88* _Val) => _Val;

    internal static unsafe Record16Bytes57* GetRecordValue(Record16Bytes57* _Val) => _Val;

    internal static unsafe abp* GetHandleValue(abp* _Val) => _Val;

    internal static unsafe Record16Bytes56* GetStateValue(Record16Bytes56* _Val) => _Val;

    internal static unsafe void SwapNoOp(afb* _Left, afb* _Right)
    {
    }

    internal static unsafe void UninitializedFillSlots(Block24_115* allocator, SlotCandidate* _First, SlotCandidate* _Last)
    {
        // A default tag value is built only to be passed to lpn together with the allocator and
        // the range from _First to _Last.
        forward_iterator_tag tag = default;
        lpn(allocator, _First, _Last, tag);
    }

    internal static unsafe Record16Bytes51* GetIteratorValue(Record16Bytes51* _Val) => _Val;

    internal static unsafe Record16Bytes54* GetMarkerValue(Record16Bytes54* _Val) => _Val;

    internal static unsafe Record16Bytes49* GetTokenValue(Record16Bytes49* _Val) => _Val;

    internal static unsafe vl* GetEntryValue(vl* _Val) => _Val;

    internal static unsafe void DestroyCharRange(sbyte* _First, sbyte* _Last, iw* _Al)
    {
    }

    internal static unsafe void DestroyDoubleRange(double** _First, double** _Last, aen* _Al)
    {
    }

    internal static unsafe void DestroyVector3dRange(A3DVector3dData* _First, A3DVector3dData* _Last, aeo* _Al)
    {
    }

    internal static unsafe void DestroyRepItemRange(PRCRepItem* _First, PRCRepItem* _Last, aep* _Al)
    {
    }

    internal static unsafe void DestroyCopiedFaceRange(CopiedFaceData* _First, CopiedFaceData* _Last, aeq* _Al)
    {
    }

    internal static unsafe void SwapRecordNoOp(VectorProxy* _Left, VectorProxy* _Right)
    {
    }

    internal static unsafe void DestroyEntityTypeRange(A3DEEntityType* _First, A3DEEntityType* _Last, zh* _Al)
    {
    }

    internal static unsafe void SwapNodeNoOp(vo* _Left, vo* _Right)
    {
    }

    internal static unsafe void SwapSignedBytes(sbyte* _Left, sbyte* _Right)
    {
        // Three-step exchange through a local: 5 and -2 become -2 and 5. When both arguments are
        // the same address, the value is left as it was.
        sbyte temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
    }

    /// <summary>
    /// Reinterprets the holder as ahc and hands it to llb; DestroyNodeHolder3 does the same for a
    /// Record16Bytes36 holder.
    /// </summary>
    internal static unsafe void DestroyNodeHolder(Record16Bytes21* holder) => llb((ahc*)holder);

    internal static unsafe void DestroyNodeHolder2(Record16Bytes26* holder) => llc((ahe*)holder);

    internal static unsafe void FreeHeldBlock(ahh* holder)
    {
        // Treats the first 8 bytes of the holder as a block address. Zero means nothing is held,
        // so kuw is reached only for a nonzero value.
        ulong block = (ulong)(*(long*)holder);
        if (block != 0ul)
        {
            kuw(block);
        }
    }

    internal static unsafe void ReserveCapacity(Block24_116* storage, ulong _Newcapacity)
    {
        // The limit is long.MaxValue (2^63 - 1), the same value GetMaxSizeReserve reports for this
        // storage type; lle is called when the request is larger.
        if (_Newcapacity > 9223372036854775807ul)
        {
            lle();
        }
        // llf receives the storage and the requested capacity exactly as passed in.
        llf(storage, _Newcapacity);
    }

    /// <summary>
    /// 2^61 - 1 is (2^64 - 1) / 8 rounded down, the largest count of 8-byte elements whose byte
    /// size fits in a ulong; AllocateDoubleArray and GetMaxSizeCount use the same figure.
    /// </summary>
    internal static unsafe ulong GetMaxSizeVector(Block24_117* allocator) => 2305843009213693951ul;

    internal static unsafe double** AllocateDoubleArray(aen* allocator, ulong _Count)
    {
        // The check keeps _Count * 8 within 64 bits, and a larger count is reported through ifn.
        if (_Count > 2305843009213693951ul)
        {
            ifn();
        }

        ulong bytes = _Count * 8ul;
        // The path depends on byte size: 4096 or more goes to idw, 1 to 4095 goes to NativeNew,
        // and zero returns null without allocating. For example, 600 pointers need 4800 bytes and
        // take idw, while 100 need 800 and use NativeNew.
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (double**)memory;
    }

    internal static unsafe aen* GetDoubleAllocator(aen* allocator) => allocator;

    /// <summary>
    /// (2^64 - 1) / 32 rounded down is 2^59 - 1, the bound for 32-byte A3DVector3dData elements,
    /// shared with AllocateVector3dArray, GetMaxSizeVectorAlloc and GetBytesForVector.
    /// </summary>
    internal static unsafe ulong GetMaxSizeVector3d(Block24_111* allocator) => 576460752303423487ul;

    internal static unsafe A3DVector3dData* AllocateVector3dArray(aeo* allocator, ulong _Count)
    {
        if (_Count > 576460752303423487ul)
        {
            ifn();
        }

        ulong bytes = _Count * 32ul;
        // For example, 128 vectors need exactly 4096 bytes and so take idw, while 127 need 4064
        // and use NativeNew.
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (A3DVector3dData*)memory;
    }

    internal static unsafe aeo* GetVector3dAllocator(aeo* allocator) => allocator;

    /// <summary>
    /// Reads back the element address that ComputeRepItemAddress stored in the holder's first 8
    /// bytes.
    /// </summary>
    internal static unsafe PRCRepItem* GetRepItemFromHolder(Block8_22* holder) => *(PRCRepItem**)holder;

    /// <summary>
    /// Writes base + _Offset * 144 into result, where base is the pointer held in the first 8 bytes
    /// of storage and 144 is the PRCRepItem size used by AllocateRepItemArray. For example, base
    /// 0x1000 with offset 3 gives 0x11B0. It returns result, so the address can be read straight
    /// back with GetRepItemFromHolder.
    /// </summary>
    internal static unsafe Block8_22* ComputeRepItemAddress(Block24_114* storage, Block8_22* result, ulong _Offset)
    {
        *(long*)result = (long)_Offset * 144L + *(long*)storage;
        return result;
    }

    /// <summary>
    /// Copies the range from _First to _Last into raw storage at _Dest through lrb, with storage
    /// viewed as its aep allocator; the ...Return form below passes back lrb's result instead of
    /// dropping it.
    /// </summary>
    internal static unsafe void UninitializedCopyRepItems(Block24_114* allocator, PRCRepItem* _First, PRCRepItem* _Last, PRCRepItem* _Dest) => lrb(_First, _Last, _Dest, (aep*)allocator);

    internal static unsafe PRCRepItem* UninitializedCopyRepItemsReturn(Block24_114* allocator, PRCRepItem* _First, PRCRepItem* _Last, PRCRepItem* _Dest) => lrb(_First, _Last, _Dest, (aep*)allocator);

    /// <summary>
    /// (2^64 - 1) / 144 rounded down: 128102389400760775 * 144 = 18446744073709551600 still fits in
    /// a ulong, and one more element would not.
    /// </summary>
    internal static unsafe ulong GetMaxSizeRepItems(Block24_114* allocator) => 128102389400760775ul;

    internal static unsafe PRCRepItem* AllocateRepItemArray(aep* allocator, ulong _Count)
    {
        if (_Count > 128102389400760775ul)
        {
            ifn();
        }

        // For example, 28 items take 4032 bytes and use NativeNew, while 29 take 4176 and use idw.
        ulong bytes = _Count * 144ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (PRCRepItem*)memory;
    }

    internal static unsafe aep* GetRepItemAllocator(aep* allocator) => allocator;

    internal static unsafe void UninitializedCopyCopiedFaces(Block24_113* allocator, CopiedFaceData* _First, CopiedFaceData* _Last, CopiedFaceData* _Dest) => lrd(_First, _Last, _Dest, (aeq*)allocator);

    internal static unsafe CopiedFaceData* UninitializedCopyCopiedFacesReturn(Block24_113* allocator, CopiedFaceData* _First, CopiedFaceData* _Last, CopiedFaceData* _Dest) => lrd(_First, _Last, _Dest, (aeq*)allocator);

    /// <summary>
    /// Bound for 176-byte CopiedFaceData, which is (2^64 - 1) / 176 rounded down;
    /// AllocateCopiedFaceArray and GetBytesForCopiedFaces use the same figure.
    /// </summary>
    internal static unsafe ulong GetMaxSizeCopiedFaces(Block24_113* allocator) => 104811045873349725ul;

    internal static unsafe CopiedFaceData* AllocateCopiedFaceArray(aeq* allocator, ulong _Count)
    {
        if (_Count > 104811045873349725ul)
        {
            ifn();
        }

        ulong bytes = _Count * 176ul;
        // For example, 23 faces are 4048 bytes and use NativeNew, while 24 are 4224 bytes and go
        // to idw.
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (CopiedFaceData*)memory;
    }

    internal static unsafe aeq* GetCopiedFaceAllocator(aeq* allocator) => allocator;

    /// <summary>
    /// Reinterprets the address as Record16Bytes57 without reading or moving any data; every
    /// CastTo... helper in this file is the same kind of plain reinterpretation of one address.
    /// </summary>
    internal static unsafe Record16Bytes57* CastToRecordAllocator(abp* allocator) => (Record16Bytes57*)allocator;

    internal static unsafe Record64Bytes02* AllocateRecordArray(VectorProxy* allocator, ulong _Count)
    {
        // 64-byte records are bounded by 2^58 - 1, the value GetMaxSizeRecords and
        // GetMaxSizeRecordsAlloc report.
        if (_Count > 288230376151711743ul)
        {
            ifn();
        }

        ulong bytes = _Count * 64ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (Record64Bytes02*)memory;
    }

    /// <summary>
    /// lrh copies the 24-byte nodes. The void form and the ...Return form differ only in whether
    /// lrh's result is passed back.
    /// </summary>
    internal static unsafe void UninitializedCopyNodes(Block24_121* allocator, Block24_124* _First, Block24_124* _Last, Block24_124* _Dest) => lrh(_First, _Last, _Dest, (aew*)allocator);

    internal static unsafe Block24_124* UninitializedCopyNodesReturn(Block24_121* allocator, Block24_124* _First, Block24_124* _Last, Block24_124* _Dest) => lrh(_First, _Last, _Dest, (aew*)allocator);

    /// <summary>
    /// (2^64 - 1) / 24 rounded down: 768614336404564650 * 24 = 18446744073709551600.
    /// </summary>
    internal static unsafe ulong GetMaxSizeNodes(Block24_121* allocator) => 768614336404564650ul;

    internal static unsafe Block24_124* AllocateNodeArray(aew* allocator, ulong _Count)
    {
        if (_Count > 768614336404564650ul)
        {
            ifn();
        }

        ulong bytes = _Count * 24ul;
        // For example, 170 nodes need 4080 bytes and use NativeNew, while 171 need 4104 and go to
        // idw.
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (Block24_124*)memory;
    }

    internal static unsafe aew* GetNodeAllocator(aew* allocator) => allocator;

    internal static unsafe Record16Bytes56* CastToValueAllocator(adx* allocator) => (Record16Bytes56*)allocator;

    internal static unsafe Record56Bytes04* AllocateValueArray(QueueProxy* allocator, ulong _Count)
    {
        // 56-byte values share the bound 329406144173384850, which is (2^64 - 1) / 56 rounded
        // down, with AllocateEntryArray and GetMaxSizeEntries.
        if (_Count > 329406144173384850ul)
        {
            ifn();
        }

        ulong bytes = _Count * 56ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (Record56Bytes04*)memory;
    }

    internal static unsafe void UninitializedCopySlots(Block24_115* allocator, SlotCandidate* _First, SlotCandidate* _Last, SlotCandidate* _Dest) => lrr(_First, _Last, _Dest, (afb*)allocator);

    /// <summary>
    /// Unlike UninitializedCopySlots and UninitializedCopySlotsAlloc, which call lrr, this
    /// returning form calls lrk.
    /// </summary>
    internal static unsafe SlotCandidate* UninitializedCopySlotsReturn(Block24_115* allocator, SlotCandidate* _First, SlotCandidate* _Last, SlotCandidate* _Dest) => lrk(_First, _Last, _Dest, (afb*)allocator);

    internal static unsafe ulong GetMaxSizeSlots(Block24_115* allocator) => 576460752303423487ul;

    internal static unsafe SlotCandidate* AllocateSlotArray(afb* allocator, ulong _Count)
    {
        if (_Count > 576460752303423487ul)
        {
            ifn();
        }

        // SlotCandidate is sized at 32 bytes, the same size and bound as A3DVector3dData, so 128
        // slots reach the 4096-byte idw threshold exactly.
        ulong bytes = _Count * 32ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (SlotCandidate*)memory;
    }

    internal static unsafe afb* GetSlotAllocator(afb* allocator) => allocator;

    internal static unsafe Record16Bytes51* CastToHandleAllocator(aea* allocator) => (Record16Bytes51*)allocator;

    internal static unsafe Record48Bytes02* AllocateHandleArray(SetProxy* allocator, ulong _Count)
    {
        // 384307168202282325 is (2^64 - 1) / 48 rounded down, so the 48-byte product below stays
        // within 64 bits.
        if (_Count > 384307168202282325ul)
        {
            ifn();
        }

        ulong bytes = _Count * 48ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (Record48Bytes02*)memory;
    }

    internal static unsafe Record16Bytes54* CastToMarkerAllocator(aeb* allocator) => (Record16Bytes54*)allocator;

    internal static unsafe NodeCursor* CastToNodeBase(aeb* allocator) => (NodeCursor*)allocator;

    internal static unsafe Record56Bytes02* AllocateEntryArray(MapProxy* allocator, ulong _Count)
    {
        if (_Count > 329406144173384850ul)
        {
            ifn();
        }

        ulong bytes = _Count * 56ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (Record56Bytes02*)memory;
    }

    /// <summary>
    /// MarshalAs U1 marshals the result as a single byte for native callers. The answer is whatever
    /// lrn returns for the two nodes.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CompareNodesEqual(aff* comparer, Block24_124* _Left, Block24_124* _Right) => lrn(_Left, _Right);

    internal static unsafe Record16Bytes49* CastToTokenAllocator(aec* allocator) => (Record16Bytes49*)allocator;

    internal static unsafe aff* CastToTokenAllocatorBase(aec* allocator) => (aff*)allocator;

    /// <summary>
    /// Same 64-byte limit and allocation paths as AllocateRecordArray, but returning
    /// Record64Bytes01 storage.
    /// </summary>
    internal static unsafe Record64Bytes01* AllocateTokenArray(ListProxy* allocator, ulong _Count)
    {
        if (_Count > 288230376151711743ul)
        {
            ifn();
        }

        ulong bytes = _Count * 64ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (Record64Bytes01*)memory;
    }

    internal static unsafe ulong GetMaxSizeEntityTypes(Block24_119* allocator) => 4611686018427387903ul;

    internal static unsafe A3DEEntityType* AllocateEntityTypeArray(zh* allocator, ulong _Count)
    {
        // 4-byte entity types allow up to 2^62 - 1 elements, and 1024 of them reach the 4096-byte
        // idw threshold.
        if (_Count > 4611686018427387903ul)
        {
            ifn();
        }

        ulong bytes = _Count * 4ul;
        void* memory = (bytes >= 4096ul) ? idw(bytes) : ((bytes != 0L) ? ((void*)NativeNew(bytes)) : ((void*)0L));
        return (A3DEEntityType*)memory;
    }

    internal static unsafe zh* GetEntityTypeAllocator(zh* allocator) => allocator;

    internal static unsafe void ReserveNodeCapacity(Block24_124* node, ulong _Newcapacity)
    {
        // 2^61 - 1 is the same bound used for 8-byte elements. hww is called when it is exceeded,
        // and jfm then receives the node and the capacity.
        if (_Newcapacity > 2305843009213693951ul)
        {
            hww();
        }

        jfm(node, _Newcapacity);
    }

    /// <summary>
    /// Returns its second argument as is.
    /// </summary>
    internal static unsafe NodeCursor* ReturnSecond(vl* entry, NodeCursor* cursor) => cursor;

    /// <summary>
    /// Each Destroy...Holder helper views the holder through a different pointer type and passes it
    /// to one of lkz, lla, llb, llc or lld.
    /// </summary>
    internal static unsafe void DestroyStateHolder(Record16Bytes34* holder) => lkz((agy*)holder);

    internal static unsafe void DestroyMarkerHolder(Record16Bytes39* holder) => lla((aha*)holder);

    internal static unsafe void DestroyNodeHolder3(Record16Bytes36* holder) => llb((ahc*)holder);

    internal static unsafe void DestroyNodeHolder4(Record16Bytes41* holder) => llc((ahe*)holder);

    internal static unsafe void DestroyEntryHolder(Record16Bytes42* holder) => lld((ahg*)holder);

    /// <summary>
    /// Reports long.MaxValue, the same limit ReserveCapacity checks.
    /// </summary>
    internal static unsafe ulong GetMaxSizeReserve(Block24_116* storage) => 9223372036854775807ul;

    internal static unsafe aen* CastToCountAllocator(Block24_117* allocator) => (aen*)allocator;

    internal static unsafe ulong GetMaxSizeCount(aen* allocator) => 2305843009213693951ul;

    internal static unsafe aeo* CastToVectorAllocator(Block24_111* allocator) => (aeo*)allocator;

    internal static unsafe ulong GetMaxSizeVectorAlloc(aeo* allocator) => 576460752303423487ul;

    internal static unsafe aep* CastToRepItemAllocator(Block24_114* allocator) => (aep*)allocator;

    /// <summary>
    /// Makes the same lrb call as UninitializedCopyRepItems.
    /// </summary>
    internal static unsafe void UninitializedCopyRepItemsAlloc(Block24_114* allocator, PRCRepItem* _First, PRCRepItem* _Last, PRCRepItem* _Dest, ba tag) => lrb(_First, _Last, _Dest, (aep*)allocator);

    internal static unsafe ulong GetMaxSizeRepAlloc(aep* allocator) => 128102389400760775ul;

    internal static unsafe aeq* CastToCopiedFaceAllocator(Block24_113* allocator) => (aeq*)allocator;

    internal static unsafe void UninitializedCopyCopiedFacesAlloc(Block24_113* allocator, CopiedFaceData* _First, CopiedFaceData* _Last, CopiedFaceData* _Dest, ba tag) => lrd(_First, _Last, _Dest, (aeq*)allocator);

    internal static unsafe ulong GetMaxSizeCopiedFaceAlloc(aeq* allocator) => 104811045873349725ul;

    internal static unsafe ulong GetMaxSizeRecords(abp* allocator) => 288230376151711743ul;

    internal static unsafe aew* CastToNodeAllocator(Block24_121* allocator) => (aew*)allocator;

    internal static unsafe void UninitializedCopyNodesAlloc(Block24_121* allocator, Block24_124* _First, Block24_124* _Last, Block24_124* _Dest, ba tag) => lrh(_First, _Last, _Dest, (aew*)allocator);

    internal static unsafe ulong GetMaxSizeNodesAlloc(aew* allocator) => 768614336404564650ul;

    internal static unsafe ulong GetMaxSizeEntries(adx* allocator) => 329406144173384850ul;

    /// <summary>
    /// Calls lrr, matching UninitializedCopySlots rather than the lrk-based returning form.
    /// </summary>
    internal static unsafe void UninitializedCopySlotsAlloc(Block24_115* allocator, SlotCandidate* _First, SlotCandidate* _Last, SlotCandidate* _Dest, aq tag) => lrr(_First, _Last, _Dest, (afb*)allocator);

    internal static unsafe ulong GetMaxSizeSlotsAlloc(afb* allocator) => 576460752303423487ul;

    internal static unsafe ulong GetMaxSizeHandles(aea* allocator) => 384307168202282325ul;

    internal static unsafe NodeCursor* CastToCharBase(agu* allocator) => (NodeCursor*)allocator;

    internal static unsafe ulong GetMaxSizeEntries2(aeb* allocator) => 329406144173384850ul;

    internal static unsafe aff* CastToTokenBase(agv* allocator) => (aff*)allocator;

    internal static unsafe ulong GetMaxSizeTokens(aec* allocator) => 288230376151711743ul;

    internal static unsafe zh* CastToEntityTypeAllocator(Block24_119* allocator) => (zh*)allocator;

    internal static unsafe ulong GetMaxSizeEntityTypesAlloc(zh* allocator) => 4611686018427387903ul;

    internal static unsafe iw* CastToCharAllocator(Block24_116* allocator) => (iw*)allocator;

    internal static unsafe aen* CastToCountAllocator2(afg* allocator) => (aen*)allocator;

    internal static unsafe aeo* CastToVectorAllocator2(afh* allocator) => (aeo*)allocator;

    internal static unsafe aep* CastToRepItemAllocator2(afi* allocator) => (aep*)allocator;

    internal static unsafe aeq* CastToCopiedFaceAllocator2(afj* allocator) => (aeq*)allocator;

    internal static unsafe ulong GetMaxSizeRecordsAlloc(VectorProxy* allocator) => 288230376151711743ul;

    internal static unsafe aew* CastToNodeAllocator2(afl* allocator) => (aew*)allocator;

    internal static unsafe QueueProxy* CastToValueAllocator2(adx* allocator) => (QueueProxy*)allocator;

    internal static unsafe ulong GetMaxSizeValuesAlloc(QueueProxy* allocator) => 329406144173384850ul;

    internal static unsafe SetProxy* CastToHandleAllocator2(aea* allocator) => (SetProxy*)allocator;

    internal static unsafe ulong GetMaxSizeHandlesAlloc(SetProxy* allocator) => 384307168202282325ul;

    internal static unsafe MapProxy* CastToEntryAllocator(aeb* allocator) => (MapProxy*)allocator;

    internal static unsafe ulong GetMaxSizeEntriesAlloc(MapProxy* allocator) => 329406144173384850ul;

    internal static unsafe ListProxy* CastToTokenAllocator2(aec* allocator) => (ListProxy*)allocator;

    internal static unsafe ulong GetMaxSizeTokensAlloc(ListProxy* allocator) => 288230376151711743ul;

    internal static unsafe zh* CastToEntityTypeBase(zi* allocator) => (zh*)allocator;

    internal static unsafe iw* CastToCharBase2(afv* allocator) => (iw*)allocator;

    internal static unsafe QueueProxy* CastToValueAllocator3(afm* allocator) => (QueueProxy*)allocator;

    internal static unsafe SetProxy* CastToHandleAllocator3(afo* allocator) => (SetProxy*)allocator;

    internal static unsafe MapProxy* CastToEntryAllocator2(afp* allocator) => (MapProxy*)allocator;

    internal static unsafe ListProxy* CastToTokenAllocator3(afr* allocator) => (ListProxy*)allocator;

    internal static unsafe void DestroyNoOpRange(Block8_22* _First, Block8_22* _Last)
    {
    }

    internal static unsafe A3DEAnalyticType* GetAnalyticTypePointer(A3DEAnalyticType* _Arg) => _Arg;

    internal static unsafe A3DEAnalyticType* GetAnalyticTypePointerCopy(A3DEAnalyticType* _Arg) => _Arg;

    internal static unsafe iw* GetCharPointer(iw* _Arg) => _Arg;

    internal static unsafe void DeallocateRecordNode(VectorProxy* _Al, Record64Bytes02* _Ptr)
    {
        // Frees one 64-byte record. A single record is under 4096 bytes, so when
        // AllocateRecordArray is called with a count of 1 it takes the NativeNew path.
        delete((void*)_Ptr, 64ul);
    }

    internal static unsafe Record56Bytes04* ExchangeValuePointer(Record56Bytes04** _Val, Record56Bytes04** _New_val)
    {
        // Reads the old 8-byte value before overwriting it, so the caller gets the previous
        // pointer back even when _Val and _New_val name the same slot. The other Exchange...
        // helpers keep the same read-then-write order.
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record56Bytes04*)previous;
    }

    internal static unsafe void DeallocateValueNode(QueueProxy* _Al, Record56Bytes04* _Ptr)
    {
        // Frees one 56-byte value node; DeallocateValueNode2 does exactly the same.
        delete((void*)_Ptr, 56ul);
    }

    internal static unsafe void DeallocateValueNode2(QueueProxy* _Al, Record56Bytes04* _Ptr)
    {
        delete((void*)_Ptr, 56ul);
    }

    internal static unsafe Record48Bytes02* ExchangePointer(Record48Bytes02** _Val, Record48Bytes02** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes02*)previous;
    }

    internal static unsafe void DeallocateHandleNode(SetProxy* _Al, Record48Bytes02* _Ptr)
    {
        // 48 bytes is one Record48Bytes02, as sized by AllocateHandleArray.
        delete((void*)_Ptr, 48ul);
    }

    internal static unsafe void DeallocateHandleNode2(SetProxy* _Al, Record48Bytes02* _Ptr)
    {
        delete((void*)_Ptr, 48ul);
    }

    internal static unsafe Record56Bytes02* ExchangePointer2(Record56Bytes02** _Val, Record56Bytes02** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record56Bytes02*)previous;
    }

    internal static unsafe void** GetVoidPointerCast(Block24_91* _Val) => (void**)_Val;

    internal static unsafe void DestroyNodeRange(Record8Bytes21* _First, Record8Bytes21* _Last)
    {
    }

    internal static unsafe Record8Bytes21* GetIteratorCopy(Record8Bytes21* _It) => _It;

    internal static unsafe void DeallocateEntryNode(MapProxy* _Al, Record56Bytes02* _Ptr)
    {
        delete((void*)_Ptr, 56ul);
    }

    /// <summary>
    /// Stores the node's address in the link's 8 bytes and returns the link so the call can be
    /// chained; AssignVoidLink does the same for a void**.
    /// </summary>
    internal static unsafe Block8_104* AssignNodeLink(Block8_104* link, Block24_124* node)
    {
        *(long*)link = (long)node;
        return link;
    }

    internal static unsafe Record64Bytes01* ExchangePointer3(Record64Bytes01** _Val, Record64Bytes01** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record64Bytes01*)previous;
    }

    /// <summary>
    /// Reinterprets a 32-byte block as a 24-byte node at the same address, so code using the result
    /// reads the first 24 bytes as a node.
    /// </summary>
    internal static unsafe Block24_124* CastNodeToBase(Block32_85* _Val) => (Block24_124*)_Val;

    internal static unsafe void DestroyIteratorRange(Record8Bytes16* _First, Record8Bytes16* _Last)
    {
    }

    internal static unsafe Record8Bytes16* GetIteratorCopy2(Record8Bytes16* _It) => _It;

    internal static unsafe void DeallocateTokenNode(ListProxy* _Al, Record64Bytes01* _Ptr)
    {
        delete((void*)_Ptr, 64ul);
    }

    internal static unsafe Block8_105* AssignVoidLink(Block8_105* link, void** value)
    {
        *(long*)link = (long)value;
        return link;
    }

    internal static unsafe void DeallocateNodeBlock(TreeProxy* _Al, Record56Bytes01* _Ptr)
    {
        // Frees 56 bytes at _Ptr through delete; the DequeProxy variant below uses the same size.
        delete((void*)_Ptr, 56ul);
    }

    internal static unsafe void DeallocateNodeBlock2(DequeProxy* _Al, Record56Bytes03* _Ptr)
    {
        delete((void*)_Ptr, 56ul);
    }

    internal static unsafe CopyContext* GetCountPointer(CopyContext* _Arg) => _Arg;

    internal static unsafe vo* GetCountPointer2(vo* _Arg) => _Arg;

    internal static unsafe void DestroySlotPointerRange(SlotCandidate** _First, SlotCandidate** _Last)
    {
    }

    internal static unsafe SlotCandidate* GetSlotPointerCopy(SlotCandidate* _Ptr) => _Ptr;

    internal static unsafe aff* GetTokenPointer(aff* _Arg) => _Arg;

    /// <summary>
    /// A pointer-to-pointer assignment done as one 8-byte move; the Assign...Link helpers that
    /// follow repeat it for their own record types.
    /// </summary>
    internal static unsafe void AssignRecordLink(Record64Bytes02** _Obj, Record64Bytes02** source) => *(long*)_Obj = *(long*)source;

    /// <summary>
    /// hsy is the same step ReleaseBlock runs before its optional free.
    /// </summary>
    internal static unsafe void DestroyNodeValue(aew* allocator, Block24_124* _Ptr) => hsy(_Ptr);

    internal static unsafe void AssignValueLink(Record56Bytes04** _Obj, Record56Bytes04** source) => *(long*)_Obj = *(long*)source;

    internal static unsafe void AssignHandleLink(Record48Bytes02** _Obj, Record48Bytes02** source) => *(long*)_Obj = *(long*)source;

    internal static unsafe void AssignMarkerLink(Record56Bytes02** _Obj, Record56Bytes02** source) => *(long*)_Obj = *(long*)source;

    internal static unsafe void AssignTokenLink(Record64Bytes01** _Obj, Record64Bytes01** source) => *(long*)_Obj = *(long*)source;

    /// <summary>
    /// The 32-byte block is handed to hsy as a 24-byte node, the same view CastNodeToBase gives.
    /// </summary>
    internal static unsafe void DestroyTokenValue(ListProxy* allocator, Block32_85* _Ptr) => hsy((Block24_124*)_Ptr);

    internal static unsafe void AssignNodeLink2(Record56Bytes01** _Obj, Record56Bytes01** source) => *(long*)_Obj = *(long*)source;

    internal static unsafe void AssignEntryLink(Record56Bytes03** _Obj, Record56Bytes03** source) => *(long*)_Obj = *(long*)source;

    internal static unsafe Record64Bytes02* ExchangeRecordPointer(Record64Bytes02** _Val, Record64Bytes02** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record64Bytes02*)previous;
    }

    internal static unsafe sbyte* GetSbytePointer(sbyte* _Arg) => _Arg;

    internal static unsafe void ClearTokenLink(Record64Bytes01** _Obj)
    {
    }

    internal static unsafe Record64Bytes01* ExchangeTokenPointer(Record64Bytes01** _Val, void** _New_val)
    {
        // Same read-then-write exchange as ExchangeValuePointer, except that the new value is read
        // from a void** slot.
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record64Bytes01*)previous;
    }

    internal static unsafe void ClearMarkerLink(Record56Bytes02** _Obj)
    {
    }

    internal static unsafe Record56Bytes02* ExchangeMarkerPointer(Record56Bytes02** _Val, void** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record56Bytes02*)previous;
    }

    internal static unsafe void ClearHandleLink(Record48Bytes02** _Obj)
    {
    }

    internal static unsafe void DestroyEntryNode(SetProxy* allocator, Block16_88* _Ptr)
    {
    }

    internal static unsafe Record48Bytes02* ExchangeHandlePointer(Record48Bytes02** _Val, void** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record48Bytes02*)previous;
    }

    internal static unsafe void ClearValueLink(Record56Bytes04** _Obj)
    {
    }

    internal static unsafe void DestroyValueNode(QueueProxy* allocator, Block24_93* _Ptr)
    {
    }

    internal static unsafe Record56Bytes04* ExchangeValuePointer2(Record56Bytes04** _Val, void** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record56Bytes04*)previous;
    }

    internal static unsafe void ClearRecordLink(Record64Bytes02** _Obj)
    {
    }

    internal static unsafe Record64Bytes02* ExchangeRecordPointer2(Record64Bytes02** _Val, void** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (Record64Bytes02*)previous;
    }

    internal static unsafe ulong GetBytesForVector(ulong _Count)
    {
        // Byte size for 32-byte elements, with the same bound as AllocateVector3dArray; for
        // example, 10 elements give 320.
        if (_Count > 576460752303423487ul)
        {
            ifn();
        }

        return _Count * 32ul;
    }

    internal static unsafe ulong GetBytesForRepItems(ulong _Count)
    {
        // For example, 3 rep items give 3 * 144 = 432 bytes.
        if (_Count > 128102389400760775ul)
        {
            ifn();
        }

        return _Count * 144ul;
    }

    internal static unsafe ulong GetBytesForCopiedFaces(ulong _Count)
    {
        // For example, 3 faces give 3 * 176 = 528 bytes.
        if (_Count > 104811045873349725ul)
        {
            ifn();
        }

        return _Count * 176ul;
    }

    internal static unsafe Record16Bytes57* GetCountAllocator(Record16Bytes57* _Val) => _Val;

    internal static unsafe ulong GetBytesForRecords(ulong _Count)
    {
        // For example, 5 records give 5 * 64 = 320 bytes.
        if (_Count > 288230376151711743ul)
        {
            ifn();
        }

        return _Count * 64ul;
    }

    internal static unsafe ulong GetBytesForNodes(ulong _Count)
    {
        // For example, 7 nodes give 7 * 24 = 168 bytes.
        if (_Count > 768614336404564650ul)
        {
            ifn();
        }

        return _Count * 24ul;
    }

    internal static unsafe Record16Bytes56* GetValueAllocator(Record16Bytes56* _Val) => _Val;

    internal static unsafe Record16Bytes51* GetHandleAllocator(Record16Bytes51* _Val) => _Val;

    internal static unsafe Record16Bytes54* GetMarkerAllocator(Record16Bytes54* _Val) => _Val;

    internal static unsafe Record16Bytes49* GetTokenAllocator(Record16Bytes49* _Val) => _Val;

    internal static unsafe void* ReleaseBlock(Block24_124* block, uint flags)
    {
        // hsy runs on the node first, whatever the flags say.
        hsy(block);
        // Bit 0 alone decides whether the 24 bytes are also freed: flags 1 or 3 free the block,
        // while 0 or 2 leave it allocated. The same address is returned either way.
        if ((flags & 1u) != 0)
        {
            delete((void*)block, 24L);
        }

        return block;
    }
}
