/*
 * Static helpers for native memory layouts, plus default visitor callbacks, all written as methods
 * that take the object's address as their first argument. The allocation functions check an
 * element count against a bound, multiply it by the element size, and then pick a path by byte
 * count: zero bytes gives null, 4096 or more goes to idw, and anything else goes to NativeNew. The
 * iterator helpers treat an 8-byte block as one pointer field that they read, store, step or
 * compare, and the cast helpers give the same address under another layout type. Tree and map
 * upkeep is forwarded to other Module1 members. Every visitor Enter, Leave and Visit method in
 * this file returns A3D_SUCCESS and does nothing else.
 */
using System.Runtime.InteropServices;
using System.Security;
using App.NativeLayouts;

internal partial class Module1
{
	/// <summary>
	/// Returns the count bound that AllocateDoubles checks. 0x1fffffffffffffff is the largest count
	/// whose product with 8 still fits in a ulong: 0x1fffffffffffffff * 8 = 0xfffffffffffffff8.
	/// </summary>
	internal static unsafe ulong MaxAllocationCount(Block24_118* allocator)
	{
		return unchecked((ulong)0x1fffffffffffffffL);
	}
	/// <summary>
	/// Allocates storage for _Count doubles at 8 bytes each. The returned pointer is untyped memory
	/// cast to double*, so nothing in it is initialised here.
	/// </summary>
	internal static unsafe double* AllocateDoubles(AllocatorPointer* allocator, ulong _Count)
	{
		ulong _Num;
		void* _Ptr;
		// A count above the 8-byte bound is passed to ifn, because a larger count would wrap when
		// multiplied into _Num.
		if (_Count > (ulong)0x1fffffffffffffffL)
			ifn();
		_Num = _Count * 8;
		// The branch is chosen on the byte count. For example, 600 doubles is 4800 bytes and goes
		// to idw, 10 doubles is 80 bytes and goes to NativeNew, and 0 doubles gives null, so
		// callers must accept a null result for an empty request.
		if (_Num >= 0x1000)
			_Ptr = idw(_Num);
		else if (_Num == 0)
			_Ptr = null;
		else
			_Ptr = NativeNew(_Num);
		return (double*)_Ptr;
	}
	internal static unsafe AllocatorPointer* AllocatorSelf(AllocatorPointer* self)
	{
		return self;
	}
	/// <summary>
	/// Only reinterprets the same address as another layout view. Nothing is read or written, so
	/// the result is valid only as long as the Block24_107 it came from.
	/// </summary>
	internal static unsafe AllocatorRef* ContainerAsNode(Block24_107* self)
	{
		return (AllocatorRef*)self;
	}
	/// <summary>
	/// Has the same 8-byte-element bound as MaxAllocationCount. The allocator argument is not read,
	/// so the answer does not depend on which allocator is passed.
	/// </summary>
	internal static unsafe ulong MaxNodeCount(AllocatorRef* allocator)
	{
		return unchecked((ulong)0x1fffffffffffffffL);
	}
	internal static unsafe IteratorRef* IteratorCast(Block24_109* self)
	{
		return (IteratorRef*)self;
	}
	/// <summary>
	/// Returns the 8-byte-element bound again, whatever iterator layout is passed.
	/// </summary>
	internal static unsafe ulong MaxIteratorCount(IteratorRef* allocator)
	{
		return unchecked((ulong)0x1fffffffffffffffL);
	}
	internal static unsafe VectorRef* VectorCast(Block24_120* self)
	{
		return (VectorRef*)self;
	}
	/// <summary>
	/// Returns 0x3fffffffffffffff, the bound used for 4-byte elements, because 0x3fffffffffffffff *
	/// 4 = 0xfffffffffffffffc still fits in a ulong.
	/// </summary>
	internal static unsafe ulong MaxVectorBytes(VectorRef* allocator)
	{
		return unchecked((ulong)0x3fffffffffffffffL);
	}
	internal static unsafe AllocatorPointer* AllocatorCast(Block24_118* self)
	{
		return (AllocatorPointer*)self;
	}
	/// <summary>
	/// Returns the 8-byte-element bound used by AllocateDoubles and AllocateVisitors.
	/// </summary>
	internal static unsafe ulong MaxPointerCount(AllocatorPointer* allocator)
	{
		return unchecked((ulong)0x1fffffffffffffffL);
	}
	internal static unsafe AllocatorRef* ListNodeCast(ListNodeRef* self)
	{
		return (AllocatorRef*)self;
	}
	internal static unsafe IteratorRef* ListIteratorCast(ListIteratorBase* self)
	{
		return (IteratorRef*)self;
	}
	internal static unsafe VectorRef* ListCast(ListBase* self)
	{
		return (VectorRef*)self;
	}
	internal static unsafe AllocatorPointer* ListAllocatorCast(ListAllocator* self)
	{
		return (AllocatorPointer*)self;
	}
	internal static unsafe void ReleaseConnectorRange(A3DMarkupTessConnector** _First, A3DMarkupTessConnector** _Last, AllocatorRef* _Al)
	{
	}
	/// <summary>
	/// Computes a byte size at 4 bytes per element. Counts above 0x3fffffffffffffff are passed to
	/// ifn first; for example, 10 elements gives 40.
	/// </summary>
	internal static ulong ByteSizeOfPointers(ulong _Count)
	{	/* check for size_t overflow when multiplying by 4 */
		if (_Count > (ulong)0x3fffffffffffffffL)
			ifn();
		return _Count * 4;
	}
	/// <summary>
	/// The pointer pass-throughs from here on return their argument unchanged, so calling one costs
	/// nothing and changes no ownership.
	/// </summary>
	internal static unsafe A3DMarkupTessConnector** TessConnectorPointer(A3DMarkupTessConnector** _Ptr)
	{
		return _Ptr;
	}
	internal static unsafe A3DPMITextEntry** TextEntryPointer(A3DPMITextEntry** _Ptr)
	{
		return _Ptr;
	}
	internal static unsafe int* IntPointer(int* _Ptr)
	{
		return _Ptr;
	}
	internal static unsafe double* DoublePointer(double* _Ptr)
	{
		return _Ptr;
	}
	/// <summary>
	/// Forwards the container to ize with no check of its own, so a null self reaches ize
	/// unchanged.
	/// </summary>
	internal static unsafe void ReleaseContainer(Block24_107* self)
	{
		ize(self);
	}
	internal static unsafe AllocatorRef* AllocatorIdentity(AllocatorRef* self)
	{	/* return reference to container allocator */
		return self;
	}
	/// <summary>
	/// Reads both 4x4 matrices as flat double arrays and returns Invert4x4's status as is. sResult
	/// is written only by Invert4x4, never here.
	/// </summary>
	internal static unsafe A3DStatus InvertMatrix(A3DMatrix4x4* matrix, A3DMatrix4x4* sResult)
	{
		return Invert4x4((double*)matrix, (double*)sResult);
	}
	/// <summary>
	/// Computes the 2x2 determinant of rows (a, b) and (c, d). For example, (1, 2, 3, 4) gives 1*4
	/// - 2*3 = -2.
	/// </summary>
	internal static double Determinant2x2(double a, double b, double c, double d)
	{	/* find determinant */
		return a * d - b * c;
	}
	/// <summary>
	/// Expands along the first column, with rows (a1, a2, a3), (b1, b2, b3) and (c1, c2, c3), each
	/// term using the 2x2 minor left after removing that entry's row and column. For the identity
	/// matrix, only a1 * (1*1 - 0) survives, giving 1.
	/// </summary>
	internal static double Determinant3x3(double a1, double a2, double a3, double b1, double b2, double b3, double c1, double c2,
		double c3)
	{	/* find determinant */
		return (b2 * c3 - b3 * c2) * a1 - (a2 * c3 - a3 * c2) * b1 + (a2 * b3 - a3 * b2) * c1;
	}
	/// <summary>
	/// Hands the vector and the address of the int to jau. The int is passed by pointer, so it must
	/// outlive the call.
	/// </summary>
	internal static unsafe void VectorAssignInt(Block24_120* self, int* _Val)
	{
		jau(self, _Val);
	}
	/// <summary>
	/// Copies only the first 8 bytes of self, the stored uint pointer, into result. It returns
	/// result so the caller can chain on the new iterator.
	/// </summary>
	internal static unsafe Block8_27* StringIteratorCopy(StateBlock* self, Block8_27* result)
	{	/* store ptr and construct iterator */
		*(uint**)result = *(uint**)self;
		return result;
	}
	/// <summary>
	/// _Off counts uint elements, not bytes, so _Off = 3 moves the stored pointer 12 bytes forward,
	/// and a negative offset moves it back. No range check is made.
	/// </summary>
	internal static unsafe Block8_27* AdvancePointerIterator(Block8_27* self, long _Off)
	{   /* increment iterator and return */
		*(uint**)self += _Off;
		return self;
	}
	/// <summary>
	/// Stores _Parg as the iterator's single pointer field and returns self for chaining.
	/// </summary>
	internal static unsafe Block8_27* PointerIteratorFromArg(Block8_27* self, uint* _Parg, _Container_base0* _Pvector)
	{	/* construct from pointer */
		*(uint**)self = _Parg;
		return self;
	}
	/// <summary>
	/// Does the same uint-element stepping as AdvancePointerIterator, but on the Block8_14 layout.
	/// </summary>
	internal static unsafe Block8_14* AdvancePointerIteratorRef(Block8_14* self, long _Off)
	{   /* increment iterator and return */
		*(uint**)self += _Off;
		return self;
	}
	internal static unsafe Block8_14* PointerIteratorRefFromArg(Block8_14* self, uint* _Parg, _Container_base0* _Pvector)
	{	/* construct from pointer */
		*(uint**)self = _Parg;
		return self;
	}
	internal static unsafe void SkipPointerIteratorRef(Block8_14* self, long _Off)
	{
	}
	/// <summary>
	/// Both arguments point to stored pointers, and subtracting them gives a count of uint
	/// elements. For example, addresses 16 bytes apart give 4. Both are expected to point into the
	/// same buffer.
	/// </summary>
	internal static unsafe long PointerRangeDistance(uint** _First, uint** _Last)
	{   /* return distance */
		return *_Last - *_First;
	}
	internal static unsafe uint* PointerIteratorValue(Block8_27* _It, long _Off)
	{
		return *(uint**)_It;
	}
	internal static unsafe int* IntArgument(int* _Arg)
	{
		return _Arg;
	}
	internal static unsafe void CopyIntValue(VectorRef* allocator, int* _Ptr, int* value)
	{	/* move *_Val to *_Ptr */
		*_Ptr = *value;
	}
	internal static unsafe Block24_45* DataHolderSelf(Block24_45* _Val)
	{	/* return existing string */
		return _Val;
	}
	/// <summary>
	/// Reads the current pointer without stepping it, so repeated calls return the same address.
	/// </summary>
	internal static unsafe uint* PointerIteratorTarget(Block8_27* self)
	{   /* return current */
		return *(uint**)self;
	}
	internal static unsafe void ReleaseStringRange(StateBlock* self, uint* _First, uint* _Last)
	{
	}
	internal static unsafe void ReleaseUIntRange(uint** _First, uint** _Last)
	{
	}
	internal static unsafe uint* UIntPointer(uint* _Ptr)
	{
		return _Ptr;
	}
	/// <summary>
	/// Adds one more dereference than AssignPointerIteratorRef: _UIt is the address of a pointer,
	/// and it is the pointed-to pointer that gets stored.
	/// </summary>
	internal static unsafe void AssignPointerIterator(Block8_27* _It, uint** _UIt)
	{	/* store pointer as iterator */
		*(uint**)_It = *_UIt;
	}
	internal static unsafe uint* UIntPointerSelf(uint* _Ptr)
	{
		return _Ptr;
	}
	internal static unsafe void AssignPointerIteratorRef(Block8_14* self, uint* _It)
	{	/* point to _It */
		*(uint**)self = _It;
	}
	/// <summary>
	/// Returns the same 4-byte-element bound that AllocateUInts enforces, so a count accepted here
	/// passes that allocator's check.
	/// </summary>
	internal static unsafe ulong MaxStringCount(StateBlock* self)
	{
		return ((ulong)0x3fffffffffffffffL);
	}
	/// <summary>
	/// Allocates storage for _Count uints at 4 bytes each, using the same zero, small and 4096-byte
	/// paths as AllocateDoubles.
	/// </summary>
	internal static unsafe uint* AllocateUInts(UIntBuffer* self, ulong _Count)
	{	/* allocate storage for _Count elements */
		ulong _Num;
		void* _Ptr;
		// 0x3fffffffffffffff * 4 = 0xfffffffffffffffc, so any count up to this bound multiplies
		// without wrapping.
		if (_Count > (ulong)0x3fffffffffffffffL)
		{	/* too many */
			ifn();
		}
		_Num = _Count * 4;
		// For example, 1024 uints is exactly 4096 bytes and takes the idw path, while 1023 uints
		// is 4092 bytes and goes to NativeNew.
		if (_Num >= 0x1000)
			_Ptr = idw(_Num);
		else if (_Num == 0)
			_Ptr = null;
		else
			_Ptr = NativeNew(_Num);
		return ((uint*)_Ptr);
	}
	/// <summary>
	/// Views the string state block as a UIntBuffer at the same address, letting AllocateUInts
	/// receive it.
	/// </summary>
	internal static unsafe UIntBuffer* StringBufferCast(StateBlock* self)
	{
		return ((UIntBuffer*)self);
	}
	internal static unsafe ulong MaxUIntCount(UIntBuffer* allocator)
	{
		return ((ulong)0x3fffffffffffffffL);
	}
	internal static unsafe UIntBuffer* UIntBufferCast(UIntBufferRef* self)
	{
		return ((UIntBuffer*)self);
	}
	internal static unsafe uint* UIntPointerCopy(uint* _Ptr)
	{
		return _Ptr;
	}
	internal static unsafe uint* UIntPointerIdentity(uint* _Ptr)
	{
		return _Ptr;
	}
	/*START OF A3DVisitor CLASS*/
	internal static unsafe A3DStatus EnterModelFile(A3DVisitor* self, A3DModelFileConnector* connector)
	{   /* default for any override */
		// Every A3DVisitor Enter and Leave method from here to VisitColorMaterials returns
		// A3D_SUCCESS without reading self or connector, so a caller checking the status sees
		// success for every node type unless a layout supplies its own callback.
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveModelFile(A3DVisitor* self, A3DModelFileConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterProductOccurrence(A3DVisitor* self, A3DProductOccurrenceConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveProductOccurrence(A3DVisitor* self, A3DProductOccurrenceConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterPart(A3DVisitor* self, A3DPartConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeavePart(A3DVisitor* self, A3DPartConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterRepresentationItem(A3DVisitor* self, A3DRiConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveRepresentationItem(A3DVisitor* self, A3DRiConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepModel(A3DVisitor* self, A3DRiBrepModelConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepModel(A3DVisitor* self, A3DRiBrepModelConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterRepresentationSet(A3DVisitor* self, A3DRiSetConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveRepresentationSet(A3DVisitor* self, A3DRiSetConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterPolyBrepModel(A3DVisitor* self, A3DPolyRiBrepModelConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeavePolyBrepModel(A3DVisitor* self, A3DPolyRiBrepModelConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterAnnotationEntity(A3DVisitor* self, A3DMkpAnnotationEntityConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveAnnotationEntity(A3DVisitor* self, A3DMkpAnnotationEntityConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterAnnotationSet(A3DVisitor* self, A3DMkpAnnotationSetConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveAnnotationSet(A3DVisitor* self, A3DMkpAnnotationSetConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterAnnotationItem(A3DVisitor* self, A3DMkpAnnotationItemConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveAnnotationItem(A3DVisitor* self, A3DMkpAnnotationItemConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterMarkup(A3DVisitor* self, A3DMarkupConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveMarkup(A3DVisitor* self, A3DMarkupConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterMarkupDimension(A3DVisitor* self, A3DMarkupDimensionConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveMarkupDimension(A3DVisitor* self, A3DMarkupDimensionConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterMarkupGdt(A3DVisitor* self, A3DMarkupGDTConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveMarkupGdt(A3DVisitor* self, A3DMarkupGDTConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterMarkupDatum(A3DVisitor* self, A3DMarkupDatumConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveMarkupDatum(A3DVisitor* self, A3DMarkupDatumConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterMarkupTess(A3DVisitor* self, A3DMarkupTessConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveMarkupTess(A3DVisitor* self, A3DMarkupTessConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepData(A3DVisitor* self, A3DBrepDataConnector* connector)
	{   /* default for any override */
		// This is the A3DVisitor overload. A second EnterBrepData below takes A3DVisitorBrep*, and
		// C# chooses between them by the pointer type of self.
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepData(A3DVisitor* self, A3DBrepDataConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterConnex(A3DVisitor* self, A3DConnexConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveConnex(A3DVisitor* self, A3DConnexConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterShell(A3DVisitor* self, A3DShellConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveShell(A3DVisitor* self, A3DShellConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterFace(A3DVisitor* self, A3DFaceConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveFace(A3DVisitor* self, A3DFaceConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterLoop(A3DVisitor* self, A3DLoopConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveLoop(A3DVisitor* self, A3DLoopConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterCoEdge(A3DVisitor* self, A3DCoEdgeConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveCoEdge(A3DVisitor* self, A3DCoEdgeConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterEdge(A3DVisitor* self, A3DEdgeConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveEdge(A3DVisitor* self, A3DEdgeConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterUniqueVertex(A3DVisitor* self, A3DUniqueVertexConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveUniqueVertex(A3DVisitor* self, A3DUniqueVertexConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterMultipleVertex(A3DVisitor* self, A3DMultipleVertexConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveMultipleVertex(A3DVisitor* self, A3DMultipleVertexConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterTessData(A3DVisitor* self, A3DTessDataConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveTessData(A3DVisitor* self, A3DTessDataConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterFaceTessData(A3DVisitor* self, A3DFaceTessDataConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveFaceTessData(A3DVisitor* self, A3DFaceTessDataConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterWireTessData(A3DVisitor* self, A3DWireTessDataConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveWireTessData(A3DVisitor* self, A3DWireTessDataConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterView(A3DVisitor* self, A3DMkpViewConnector* connector)
	{   /* default for any override */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveView(A3DVisitor* self, A3DMkpViewConnector* connector)
	{   /* do nothing for default */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus VisitColorMaterials(A3DVisitorColorMaterials* self, void* connector)
	{	/* default for any connector */
		// The connector is untyped, so a connector of any kind can be passed, and the result is
		// always success.
		return A3DStatus.A3D_SUCCESS;
	}
	/*END OF A3DVisitor CLASS*/
	internal static unsafe Block8_28* AdvanceTreeIterator(Block8_28* self)
	{   /* preincrement */
		// Steps the stored pointer by one pointer slot, not one byte, and returns self so it works
		// as a preincrement.
		++*((void***)self);
		return self;
	}
	internal static unsafe void** TreeIteratorTarget(Block8_28* self)
	{   /* fetch current */
		return *((void***)self);
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TreeIteratorLess(Block8_15* self, Block8_15* _Right)
	{	/* test for less than, second is const */
		// Compares the raw stored addresses, which orders two iterators meaningfully only when
		// both point into the same buffer. The U1 attribute marshals the bool as a single byte.
		return *((void***)self) < *((void***)_Right);
	}
	internal static unsafe A3DStepEntityRefManager* MapEntryAt(Block24_110* self, ulong _Pos)
	{
		// Reads the buffer base from the first field and steps 48 bytes per entry. For example,
		// _Pos = 2 gives the entry 96 bytes in. No check against the buffer's end is made.
		return (A3DStepEntityRefManager*)(*((byte**)self) + _Pos * 48);
	}
	internal static unsafe A3DVisitor** SetEntryAt(Block24_112* self, ulong _Pos)
	{
		// Indexes the visitor-pointer array held in the first field, one pointer slot per
		// position.
		return *((A3DVisitor***)self) + _Pos;
	}
	internal static unsafe void** BufferEntryAt(Block24_124* self, ulong _Pos)
	{
		// Like SetEntryAt, but for an untyped pointer array. The result is the address of slot
		// _Pos, not its contents.
		return *((void***)self) + _Pos;
	}
	/// <summary>
	/// Builds an iterator at the start of the buffer by copying the first field of self into
	/// result.
	/// </summary>
	internal static unsafe Block8_28* BufferIteratorCopy(Block24_124* self, Block8_28* result)
	{
		*((void***)result) = *((void***)self);
		return result;
	}
	internal static unsafe void ReleaseMapHeader(MapHeader* self)
	{	/* free allocated storage */
		// Reads the first 8 bytes as a storage handle.
		ulong _Storage = *((ulong*)self);
		// A zero handle means nothing was allocated, so hsy is called only for a nonzero one.
		if (_Storage != 0)
			hsy(_Storage);
	}
	internal static unsafe Block8_28* TreeIteratorFromArg(Block8_28* self, void** _Parg, _Container_base0* _Pvector)
	{	/* construct from pointer */
		*((void***)self) = _Parg;
		return self;
	}
	internal static unsafe void ReleaseTreeIteratorRange(Block8_15* self, Block8_15* _Right)
	{
	}
	internal static unsafe Block8_15* AdvanceTreeIteratorRef(Block8_15* self)
	{	/* preincrement */
		// Does the same one-slot preincrement as AdvanceTreeIterator, on the Block8_15 layout.
		++*((void***)self);
		return self;
	}
	internal static unsafe void** TreeIteratorRefTarget(Block8_15* self)
	{	/* fetch current */
		return *((void***)self);
	}
	internal static unsafe CopyContext* NodeAllocatorSelf(CopyContext* self, CopyContext* _Al)
	{	/* return allocator */
		return self;
	}
	internal static unsafe Block8_15* TreeIteratorRefFromArg(Block8_15* self, void** _Parg, _Container_base0* _Pvector)
	{	/* construct from pointer */
		*((void***)self) = _Parg;
		return self;
	}
	internal static unsafe Block24_47* NodeRefSelf(Block24_47* _Val)
	{	/* return existing array */
		return _Val;
	}
	internal static unsafe void ReleaseNodeAllocatorEntry(CopyContext* allocator, void** _Ptr)
	{
	}
	internal static unsafe CopyContext* NodeAllocatorIdentity(CopyContext* _Arg)
	{	/* return existing array */
		return _Arg;
	}
	/*START OF A3DVisitorContainer CLASS*/
	internal static unsafe A3DStatus EnterContainerConnector(A3DVisitorContainer* self, A3DConnector* connector)
	{	/* do nothing */
		// Both container callbacks return A3D_SUCCESS and leave self and connector untouched.
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveContainerConnector(A3DVisitorContainer* self, A3DConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	/*END OF A3DVisitorContainer CLASS*/
	/*START OF A3DVisitorBrep CLASS*/
	internal static unsafe A3DStatus EnterBrepRepresentationItem(A3DVisitorBrep* self, A3DRiConnector* connector)
	{	/* do nothing */
		// Each A3DVisitorBrep callback down to LeaveBrepMultipleVertex returns A3D_SUCCESS and
		// reads neither argument.
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepRepresentationItem(A3DVisitorBrep* self, A3DRiConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepData(A3DVisitorBrep* self, A3DBrepDataConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepData(A3DVisitorBrep* self, A3DBrepDataConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepConnex(A3DVisitorBrep* self, A3DConnexConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepConnex(A3DVisitorBrep* self, A3DConnexConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepShell(A3DVisitorBrep* self, A3DShellConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepShell(A3DVisitorBrep* self, A3DShellConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepFace(A3DVisitorBrep* self, A3DFaceConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepFace(A3DVisitorBrep* self, A3DFaceConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepLoop(A3DVisitorBrep* self, A3DLoopConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepLoop(A3DVisitorBrep* self, A3DLoopConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepCoEdge(A3DVisitorBrep* self, A3DCoEdgeConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepCoEdge(A3DVisitorBrep* self, A3DCoEdgeConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepEdge(A3DVisitorBrep* self, A3DEdgeConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepEdge(A3DVisitorBrep* self, A3DEdgeConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepUniqueVertex(A3DVisitorBrep* self, A3DUniqueVertexConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepUniqueVertex(A3DVisitorBrep* self, A3DUniqueVertexConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus EnterBrepMultipleVertex(A3DVisitorBrep* self, A3DMultipleVertexConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe A3DStatus LeaveBrepMultipleVertex(A3DVisitorBrep* self, A3DMultipleVertexConnector* connector)
	{	/* do nothing */
		return A3DStatus.A3D_SUCCESS;
	}
	/*END OF A3DVisitorBrep CLASS*/
	internal static unsafe void ClearTreeRoot(Block16_65* self)
	{
		// Passes the same address to jjp twice, once under each of the two layout views it
		// expects.
		jjp((Record16Bytes61*)self, (TreeLinkRef*)self);
	}
	internal static unsafe A3DStatus VisitTessMarkup(A3DVisitorTessellation* self, A3DMarkupTessConnector* connector)
	{	/* do nothing */
		// Returns success for any tessellated markup connector without reading it.
		return A3DStatus.A3D_SUCCESS;
	}
	internal static unsafe void ClearTreeRootRef(Block16_66* self)
	{
		// Does the same as ClearTreeRoot for the map layouts, passing one address as both views to
		// jjx.
		jjx((Record16Bytes62*)self, (TreeNodeRef*)self);
	}
	internal static unsafe Block16_100* NodeLinkSlotOf(Record8Bytes14* self)
	{
		// Follows the stored node pointer and returns the slot 32 bytes into that node.
		// ResetNodeLinkTo stores a Record48Bytes07 here, and AllocateTreeNodes hands those out at
		// 48 bytes each. A null stored pointer would make this an address just past null.
		return (Block16_100*)(*((byte**)self) + 32);
	}
	internal static unsafe Record8Bytes14* ResetNodeLink(Record8Bytes14* self)
	{   /* null node */
		*((void**)self) = null;
		// Resets the link to null, which the equality helpers below then treat as a distinct end
		// value.
		return self;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NodeEndEquals(NodeEnd* self, NodeEnd* _Right)
	{	/* test for iterator equality */
		// Two iterators are equal only when their stored pointers match exactly, so two null links
		// compare equal.
		return *((void**)self) == *((void**)_Right);
	}
	internal static unsafe Block8_20* AdvanceSetIterator(Block8_20* self)
	{	/* preincrement */
		// Steps by one A3DVisitor* slot, which is 8 bytes on a 64-bit process.
		++*((A3DVisitor***)self);
		return self;
	}
	internal static unsafe A3DVisitor** SetIteratorTarget(Block8_20* self)
	{	/* return designated object */
		return *((A3DVisitor***)self);
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NodeEndNotEquals(Block8_07* self, Block8_07* _Right)
	{	/* test for iterator inequality */
		// The exact negation of the pointer match in NodeEndEquals and NodeEndRefEquals.
		return *((void**)self) != *((void**)_Right);
	}
	internal static unsafe void ReleaseMap(Block24_110* self)
	{
		// Hands the whole map to jia.
		jia(self);
	}
	internal static unsafe void ClearContainerRoot(ContainerRoot* self)
	{
		// Uses the same double-view call to jjp as ClearTreeRoot, but for ContainerRoot.
		jjp((Record16Bytes61*)self, (TreeLinkRef*)self);
	}
	/// <summary>
	/// Copies the array's first pointer into result, giving an iterator at element zero.
	/// </summary>
	internal static unsafe Block8_20* SetIteratorCopy(Block24_112* self, Block8_20* result)
	{
		*((A3DVisitor***)result) = *((A3DVisitor***)self);
		return result;
	}
	internal static unsafe void InsertSetEntry(Block24_112* self, A3DVisitor** _Val)
	{
		// Passes the address of the visitor pointer, not the visitor itself, so _Val must stay
		// valid for the length of the jhj call.
		jhj(self, _Val);
	}
	internal static unsafe void ReleaseSet(Block24_112* self)
	{
		jil(self);
	}
	/// <summary>
	/// Stores whatever jjw returns for the key into result's single field and returns result for
	/// chaining.
	/// </summary>
	internal static unsafe Record8Bytes14* MapNodeLinkFromKey(MapRoot* self, Record8Bytes14* result, void** _Keyval)
	{
		*((void**)result) = (void*)jjw(self, _Keyval);
		return result;
	}
	/// <summary>
	/// Copies the root's first field, so the iterator starts from whatever link the root currently
	/// holds.
	/// </summary>
	internal static unsafe Record8Bytes14* MapNodeLinkCopy(MapRoot* self, Record8Bytes14* result)
	{
		*((void**)result) = *((void**)self);
		return result;
	}
	internal static unsafe void ClearMapRoot(MapRoot* self)
	{
		jjx((Record16Bytes62*)self, (TreeNodeRef*)self);
	}
	internal static unsafe void ReleaseMapHeaderHolder(MapHeaderHolder* self)
	{	/* free allocated storage */
		// Reads the handle the same way ReleaseMapHeader does, but frees through jic.
		ulong _Storage = *((ulong*)self);
		// A zero handle means no storage, so jic is called only for a nonzero one.
		if (_Storage != 0)
			jic(_Storage);
	}
	internal static unsafe Block16_100* NodeLinkSlotSelf(Block16_100* _Val)
	{	/* return existing value */
		return _Val;
	}
	internal static unsafe Block16_100* NodeLinkSlotOfRef(Record8Bytes14* self)
	{
		// Has the same 32-byte step into the pointed-to node as NodeLinkSlotOf.
		return (Block16_100*)(*((byte**)self) + 32);
	}
	/// <summary>
	/// Only _Pnode is stored; the caller must keep that node alive while the link is in use.
	/// </summary>
	internal static unsafe Record8Bytes14* ResetNodeLinkTo(Record8Bytes14* self, Record48Bytes07* _Pnode, Record16Bytes62* _Plist)
	{	/* construct from pointer */
		*((void**)self) = _Pnode;
		return self;
	}
	/// <summary>
	/// Resets to null, which is the same state ResetNodeLink produces for the other layout.
	/// </summary>
	internal static unsafe NodeEnd* ResetNodeEnd(NodeEnd* self)
	{	/* null ptr */
		*((void**)self) = null;
		return self;
	}
	internal static unsafe Block8_20* SetIteratorFromArg(Block8_20* self, A3DVisitor** _Parg, _Container_base0* _Pvector)
	{	/* construct from pointer */
		*((void**)self) = _Parg;
		return self;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NodeEndRefEquals(Block8_07* self, Block8_07* _Right)
	{	/* test for iterator equality */
		return *((void**)self) == *((void**)_Right);
	}
	internal static unsafe Block8_07* AdvanceNodeEndRef(Block8_07* self)
	{	/* preincrement */
		// Steps by one A3DVisitor* slot; despite the type's name, it behaves like the set
		// iterators.
		++*((A3DVisitor***)self);
		return self;
	}
	internal static unsafe A3DVisitor** NodeEndRefTarget(Block8_07* self)
	{	/* return designated object */
		return *((A3DVisitor***)self);
	}
	internal static unsafe MatrixAllocator* MatrixAllocatorCast(Block24_108* self)
	{
		return (MatrixAllocator*)self;
	}
	internal static unsafe MatrixAllocator* MatrixAllocatorSelf(MatrixAllocator* self, MatrixAllocator* _Al)
	{	/* return allocator */
		return self;
	}
	internal static unsafe Record16Bytes61* TreeLinkHolderCast(ContainerRoot* self)
	{
		return (Record16Bytes61*)self;
	}
	internal static unsafe TreeLinkRef* TreeLinkRefCast(ContainerRoot* self)
	{
		return (TreeLinkRef*)self;
	}
	internal static unsafe TreeLinkRef* TreeLinkRefCastAlt(ContainerRoot* self)
	{
		return (TreeLinkRef*)self;
	}
	internal static unsafe TreeLinkRef* TreeLinkRefSelf(TreeLinkRef* self, TreeLinkRef* _Al)
	{	/* return allocator */
		return self;
	}
	internal static unsafe VisitorAllocator* VisitorAllocatorCast(Block24_112* self)
	{
		return (VisitorAllocator*)self;
	}
	internal static unsafe void ReleaseVisitorRange(Block24_112* self, A3DVisitor** _First, A3DVisitor** _Last)
	{
	}
	internal static unsafe Record16Bytes62* TreeListCast(MapRoot* self)
	{
		return (Record16Bytes62*)self;
	}
	internal static unsafe TreeNodeRef* TreeNodeRefCast(MapRoot* self)
	{
		return (TreeNodeRef*)self;
	}
	/// <summary>
	/// Reaches into the node at the same 32-byte offset, reading the node pointer held in a
	/// NodeEnd.
	/// </summary>
	internal static unsafe Block16_100* NodeEndLinkSlot(NodeEnd* self)
	{
		return (Block16_100*)(*((byte**)self) + 32);
	}
	/// <summary>
	/// Stores only _Pnode, in the same way as ResetNodeLinkTo.
	/// </summary>
	internal static unsafe NodeEnd* ResetNodeEndTo(NodeEnd* self, Record48Bytes07* _Pnode, Record16Bytes62* _Plist)
	{	/* construct from pointer */
		*((void**)self) = _Pnode;
		return self;
	}
	internal static unsafe Record8Bytes28* ResetTreeEndHolder(Record8Bytes28* self)
	{	/* null node */
		*((void**)self) = null;
		return self;
	}
	internal static unsafe void ReleaseNodeEndRange(Block8_07* self, Block8_07* _Right)
	{
	}
	internal static unsafe Block8_07* NodeEndFromArg(Block8_07* self, A3DVisitor** _Parg, _Container_base0* _Pvector)
	{	/* construct from pointer */
		*((void**)self) = _Parg;
		return self;
	}
	internal static unsafe TreeHeader* TreeHeaderCast(Block24_110* self)
	{
		return (TreeHeader*)self;
	}
	internal static unsafe MatrixAllocator* MatrixAllocatorRefCast(MatrixAllocatorRef* self)
	{
		return (MatrixAllocator*)self;
	}
	internal static unsafe MatrixAllocator* MatrixAllocatorCastAlt(Block24_108* self)
	{
		return (MatrixAllocator*)self;
	}
	internal static unsafe void ReleaseMatrixAllocatorRange(Block24_108* self, A3DMatrix4x4* _First, A3DMatrix4x4* _Last)
	{
	}
	/// <summary>
	/// Allocates storage for _Count matrices at 128 bytes each, using the same zero, small and
	/// 4096-byte paths as the other allocators.
	/// </summary>
	internal static unsafe A3DMatrix4x4* AllocateMatrices(MatrixAllocator* self, ulong _Count)
	{	/* allocate storage for _Count elements */
		ulong _Num;
		void* _Ptr;
		// 0x1ffffffffffffff * 128 = 0xffffffffffffff80, so any count up to this bound multiplies
		// without wrapping.
		if (_Count > (ulong)0x1ffffffffffffffL)
		{	/* too many */
			ifn();
		}
		// For example, 32 matrices is 4096 bytes and goes to idw, while 31 matrices is 3968 bytes
		// and goes to NativeNew.
		_Num = _Count * 128;
		if (_Num >= 0x1000)
			_Ptr = idw(_Num);
		else if (_Num == 0)
			_Ptr = null;
		else
			_Ptr = NativeNew(_Num);
		return ((A3DMatrix4x4*)_Ptr);
	}
	internal static unsafe TreeLinkRef* TreeTopRefCast(TreeTopRef* self)
	{
		return ((TreeLinkRef*)self);
	}
	internal static unsafe TreeLinkRef* TreeTopRefCastAlt(TreeTopRef* self)
	{
		return (TreeLinkRef*)self;
	}
	/// <summary>
	/// Overwrites the first field with jkh's result, so anything already stored there is lost
	/// unless it was released first.
	/// </summary>
	internal static unsafe void LinkContainerRoot(ContainerRoot* self)
	{
		*((void**)self) = (void*)jkh((TreeLinkRef*)self);
	}
	internal static unsafe VisitorAllocator* VisitorAllocatorRefCast(VisitorAllocatorRef* self)
	{
		return (VisitorAllocator*)self;
	}
	internal static unsafe void ReleaseVisitorRangeAlt(Block24_112* self, A3DVisitor** _First, A3DVisitor** _Last)
	{
	}
	internal static unsafe TreeNodeRef* TreeTopHolderCast(TreeTopHolder* self)
	{
		return (TreeNodeRef*)self;
	}
	/// <summary>
	/// Overwrites the first field with jkj's result, in the same way as LinkContainerRoot but for
	/// the map layout.
	/// </summary>
	internal static unsafe void LinkMapRoot(MapRoot* self)
	{
		*((void**)self) = (void*)jkj((TreeNodeRef*)self);
	}
	internal static unsafe Record8Bytes28* ResetTreeEndHolderTo(Record8Bytes28* self, Record48Bytes07* _Pnode, Record16Bytes62* _Plist)
	{	/* construct from pointer */
		*((void**)self) = _Pnode;
		return self;
	}
	internal static unsafe TreeHeader* TreeHeaderRefCast(TreeHeaderRef* self)
	{
		return (TreeHeader*)self;
	}
	internal static unsafe MatrixAllocator* MatrixAllocatorRefCastAlt(MatrixAllocatorRef* self)
	{
		return (MatrixAllocator*)self;
	}
	internal static unsafe Block8_20* CopySetRange(Block8_20* self, Block8_20 _First1, Block8_20 _Last1, A3DVisitor** _First2, A3DVisitor** _Last2)
	{
		// Creates a zeroed SetBuffer and passes it to jli by value, along with both iterator
		// pairs. It returns self, so any result jli writes lands there.
		SetBuffer _Ptr = default(SetBuffer);
		jli(self, _First1, _Last1, _First2, _Last2, _Ptr);
		return self;
	}
	internal static unsafe A3DMatrix4x4* CopyMatrixRange(Block24_108* self, A3DMatrix4x4* _First, A3DMatrix4x4* _Last, A3DMatrix4x4* _Dest)
	{
		// Views self as a MatrixAllocator and returns jlp's result, which is expected to be the
		// destination position after the copy.
		return jlp(_First, _Last, _Dest, (MatrixAllocator*)self);
	}
	internal static unsafe Block24_34* NodeValueSelf(Block24_34* _Val)
	{	/* return existing array */
		return _Val;
	}
	internal static unsafe A3DVisitor** VisitorPointerArg(A3DVisitor** _Arg)
	{
		return _Arg;
	}
	internal static unsafe A3DVisitor** VisitorPointerSelf(A3DVisitor** _Ptr)
	{
		return _Ptr;
	}
	/// <summary>
	/// Copies the pointer value, so afterwards both slots refer to the same visitor object.
	/// </summary>
	internal static unsafe void AssignVisitorPointer(VisitorAllocator* allocator, A3DVisitor** _Ptr, A3DVisitor** value)
	{	/* construct with value */
		*((void**)_Ptr) = *((void**)value);
	}
	internal static unsafe Block16_100* NodeLinkSlotIdentity(Block16_100* _Val)
	{	/* return existing value */
		return _Val;
	}
	internal static unsafe Record16Bytes61* TreeLinkHolderSelf(Record16Bytes61* _Val)
	{	/* return existing value */
		return _Val;
	}
	internal static unsafe Record16Bytes62* TreeListSelf(Record16Bytes62* _Val)
	{	/* return existing iterator */
		return _Val;
	}
	internal static unsafe void ReleaseMatrices(A3DMatrix4x4* _First, A3DMatrix4x4* _Last, MatrixAllocator* _Al)
	{
	}
	/// <summary>
	/// Gives the byte size at 128 bytes per matrix. It uses the same bound as AllocateMatrices, so
	/// both accept exactly the same counts.
	/// </summary>
	internal static ulong ByteSizeOfMatrices(ulong _Count)
	{	/* check for size_t overflow when multiplying by 128  */
		if (_Count > (ulong)0x1ffffffffffffffL)
		{	/* too many */
			ifn();
		}
		return _Count * 128;
	}
	internal static unsafe void ReleaseVisitors(A3DVisitor** _First, A3DVisitor** _Last, VisitorAllocator* _Al)
	{
	}
	internal static unsafe TreeHeader* TreeHeaderSelf(TreeHeader* self)
	{
		return self;
	}
	internal static unsafe NodeCursor* NodeCursorCopy(ContainerRoot* self, NodeCursor* result)
	{
		return result;
	}
	/// <summary>
	/// Allocates storage for _Count 48-byte records, using the same zero, small and 4096-byte paths
	/// as the other allocators.
	/// </summary>
	internal static unsafe Record48Bytes06* AllocateTreeNodeBlocks(TreeLinkRef* self, ulong _Count)
	{	/* allocate storage for _Count elements */
		ulong _Num;
		void* _Ptr;
		// 0x555555555555555 * 48 = 0xfffffffffffffff0, so any count up to this bound multiplies
		// without wrapping.
		if (_Count > (ulong)0x555555555555555L)
		{	/* too many */
			ifn();
		}
		// For example, 100 records is 4800 bytes and goes to idw, while 85 records is 4080 bytes
		// and goes to NativeNew.
		_Num = _Count * 48;
		if (_Num >= 0x1000)
			_Ptr = idw(_Num);
		else if (_Num == 0)
			_Ptr = null;
		else
			_Ptr = NativeNew(_Num);
		return ((Record48Bytes06*)_Ptr);
	}
	internal static unsafe ulong MaxSetCount(Block24_112* self)
	{
		return ((ulong)0x1fffffffffffffffL);
	}
	/// <summary>
	/// Allocates storage for visitor pointers at 8 bytes each, sharing the bound and paths of
	/// AllocateDoubles.
	/// </summary>
	internal static unsafe A3DVisitor** AllocateVisitors(VisitorAllocator* self, ulong _Count)
	{	/* allocate storage for _Count elements */
		ulong _Num;
		void* _Ptr;
		if (_Count > (ulong)0x1fffffffffffffffL)
		{	/* too many */
			ifn();
		}
		_Num = _Count * 8;
		if (_Num >= 0x1000)
			_Ptr = idw(_Num);
		else if (_Num == 0)
			_Ptr = null;
		else
			_Ptr = NativeNew(_Num);
		return ((A3DVisitor**)_Ptr);
	}
	internal static unsafe VisitorAllocator* VisitorAllocatorSelf(VisitorAllocator* self)
	{
		return self;
	}
	internal static unsafe Record16Bytes62* TreeListCastAlt(MapRoot* self)
	{
		return (Record16Bytes62*)self;
	}
	/// <summary>
	/// Does the same as AllocateTreeNodeBlocks but returns Record48Bytes07 nodes, the type that
	/// ResetNodeLinkTo stores.
	/// </summary>
	internal static unsafe Record48Bytes07* AllocateTreeNodes(TreeNodeRef* self, ulong _Count)
	{	/* allocate storage for _Count elements */
		ulong _Num;
		void* _Ptr;
		if (_Count > (ulong)0x555555555555555L)
		{	/* too many */
			ifn();
		}
		_Num = _Count * 48;
		if (_Num >= 0x1000)
			_Ptr = idw(_Num);
		else if (_Num == 0)
			_Ptr = null;
		else
			_Ptr = NativeNew(_Num);
		return ((Record48Bytes07*)_Ptr);
	}
	internal static unsafe NodeCursor* NodeCursorCast(ContainerRoot* self)
	{
		return (NodeCursor*)self;
	}
	internal static unsafe VisitorAllocator* VisitorAllocatorCastAlt(Block24_112* self)
	{
		return (VisitorAllocator*)self;
	}
	/// <summary>
	/// Matches the bound that AllocateVisitors checks, so a count accepted here passes that
	/// allocator's check.
	/// </summary>
	internal static unsafe ulong MaxVisitorCount(VisitorAllocator* allocator)
	{
		return ((ulong)0x1fffffffffffffffL);
	}
	internal static unsafe NodeCursor* TreeCursorCast(TreeCursor* self)
	{
		return (NodeCursor*)self;
	}
	internal static unsafe VisitorAllocator* VisitorAllocatorRefCastAlt(VisitorAllocatorRef* self)
	{
		return (VisitorAllocator*)self;
	}
	/// <summary>
	/// Reads the stored pointer in the same way as SetIteratorTarget.
	/// </summary>
	internal static unsafe A3DVisitor** SetIteratorTargetAlt(Block8_20* _It)
	{
		return *((A3DVisitor***)_It);
	}
	/// <summary>
	/// Like the other pass-throughs, it returns the object pointer unchanged.
	/// </summary>
	internal static unsafe void** VoidPointerArg(void** _Arg)
	{	/* return object pointer */
		return _Arg;
	}
	internal static unsafe void** VoidPointerSelf(void** _Arg)
	{	/* return object pointer */
		return _Arg;
	}
}
