internal partial class Module1
{
    /// <summary>
    /// Frees the block through MemoryFree; the size argument is accepted so callers can pass it,
    /// and release goes through the same MemoryFree used by FreeBlock and FreeRawBlock.
    /// </summary>
    internal static unsafe void FreeBlockSized(void* ipAddress, ulong size)
    {
        MemoryFree(ipAddress);
    }

    /// <summary>
    /// Hands the byte count straight to MemoryAlloc and returns its pointer unchanged, so a block
    /// from here should be released with FreeBlock, FreeBlockSized or FreeRawBlock, which all end
    /// in MemoryFree.
    /// </summary>
    internal static unsafe void* AllocBlock(ulong iSize)
    {
        return MemoryAlloc(iSize);
    }

    /// <summary>
    /// Each typed table in this class is reinterpreted as a TableSimple and cleared by the shared
    /// routine, so the typed table's layout must begin like TableSimple for the cast to address the
    /// right fields.
    /// </summary>
    internal static unsafe void ResetTable(ZalviRio.Collection.MultiLineTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    /// <summary>
    /// Passes the element's address, not a copy, to AppendToSimpleTable; how the element is stored
    /// is decided by that routine.
    /// </summary>
    internal static unsafe void AddLineToTable(ZalviRio.Collection.MultiLineTable* table, ZalviRio.PolyLine.GMultiLine* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    /// <summary>
    /// Returns the same table pointer it was given, so a resize can be chained into a further call
    /// on the same table.
    /// </summary>
    internal static unsafe ZalviRio.Collection.MultiLineTable* ReserveTableSlots(ZalviRio.Collection.MultiLineTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    internal static double RadiansToDegrees(double iAngleInRad)
    {
        // Multiplies by 180/π, so π/2 becomes 90 and π becomes 180; the constant is a double
        // literal, with no division done at run time.
        return iAngleInRad * 57.29577951308232;
    }

    internal static double MaxDouble(double first, double second)
    {
        double result;
        // Strict greater-than means equal values return second, and any comparison involving NaN
        // is false, so a NaN in either argument makes the result second; for example
        // MaxDouble(NaN, 3) gives 3 while MaxDouble(3, NaN) gives NaN.
        if (first > second)
        {
            result = first;
        }
        else
        {
            result = second;
        }
        return result;
    }

    internal static unsafe ZalviRio.Point.GPointDouble* VectorAsPoint(ZalviRio.Math.GVector3* vector)
    {
        // A plain pointer reinterpretation with no copy, so writes through the returned point
        // change the vector itself; PointAsVector is the reverse cast.
        return (ZalviRio.Point.GPointDouble*)vector;
    }

    internal static unsafe ZalviRio.Math.GVector3* PointAsVector(ZalviRio.Point.GPointDouble* point)
    {
        return (ZalviRio.Math.GVector3*)point;
    }

    internal static unsafe void DisposeProgress(ZalviRio.Progress* progress)
    {
        // Progress is treated as a Thermometer and destroyed through DestroyThermometer, so the
        // pointer must not be used after this call.
        DestroyThermometer((ZalviRio.General.Thermometer*)progress);
    }

    internal static double GetPi()
    {
        // Returns System.Math.PI, the double closest to π.
        return System.Math.PI;
    }

    internal static unsafe void ResetPointTable(ZalviRio.Collection.PointTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe void ResetCloudTable(ZalviRio.Collection.CloudTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe void AddCloudToTable(ZalviRio.Collection.CloudTable* table, ZalviRio.Cloud.GCloud* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.CloudTable* ReserveCloudSlots(ZalviRio.Collection.CloudTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    /// <summary>
    /// Yields a base-typed view of the same table memory; no conversion or copy takes place.
    /// </summary>
    internal static unsafe ZalviRio.Collection.MultiLineTableBase* AsMultiLineTable(ZalviRio.Collection.MultiLineTable* table)
    {
        return (ZalviRio.Collection.MultiLineTableBase*)table;
    }

    internal static unsafe void AddPointToTable(ZalviRio.Collection.PointTable* table, ZalviRio.Point.GPointDouble* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.PointTable* ReservePointSlots(ZalviRio.Collection.PointTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    /// <summary>
    /// Same MemoryFree release as FreeBlockSized and FreeRawBlock, for blocks obtained through
    /// AllocBlock.
    /// </summary>
    internal static unsafe void FreeBlock(void* ipAddress)
    {
        MemoryFree(ipAddress);
    }

    internal static unsafe sbyte* StringBuffer(ZalviRio.General.ZalroRo* str)
    {
        // Reads the first pointer-sized field of the string object and returns it as a byte
        // pointer, so the result stays valid only as long as that field is not reassigned.
        return *(sbyte**)str;
    }

    internal static unsafe sbyte* AssignCString(ZalviRio.General.ZalroRo* str, char* Str, int Copy)
    {
        // char and ushort are both 16-bit, so the cast only changes the pointer type and forwards
        // to the ushort overload with the caller's Copy flag.
        return AssignCString(str, (ushort*)Str, Copy);
    }

    internal static unsafe ZalviRio.General.ZalroRo* SetCString(ZalviRio.General.ZalroRo* str, char* Str)
    {
        // Always passes 1 as the Copy flag and returns the string object rather than the buffer
        // pointer, so the call can be chained.
        AssignCString(str, (ushort*)Str, 1);
        return str;
    }

    internal static unsafe void AddPolyhedronToTable(ZalviRio.Collection.PolyhedronTable* table, ZalviRio.Mesh.GPolyhedron* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.PolyhedronTable* ReservePolyhedronSlots(ZalviRio.Collection.PolyhedronTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    internal static unsafe void ResetPolyhedronTable(ZalviRio.Collection.PolyhedronTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe int LimitDateValue(ZalviRio.Security.License.LimitDate* limitDate)
    {
        // Reads the first four bytes of the structure as an int; no other field is read.
        return *(int*)limitDate;
    }

    internal static unsafe void ResetUintTable(ZalviRio.Collection.UintTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe void AddUintToTable(ZalviRio.Collection.UintTable* table, uint* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.UintTable* ReserveUintSlots(ZalviRio.Collection.UintTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    internal static unsafe double LineLength(ZalviRio.PolyLine.GMultiLine* line)
    {
        // Forwards to ComputeMultiLineLength; the result is whatever that routine computes for the
        // line's segments.
        return ComputeMultiLineLength(line);
    }

    internal static unsafe void BuildMeshFromFloats(ZalviRio.Mesh.GPolyhedron* mesh, float* VertexTable, float* NormalTable, uint* IndexTable, float* GradientTable, ZalviRio.General.Thermometer* TheThermo)
    {
        // Shares BuildMesh with BuildMeshFromDoubles; the two calls differ only in the flag after
        // the vertex table, 0 here for float vertices and 1 there for double vertices, while the
        // normal flag stays 0 and the index flag stays 1 in both.
        BuildMesh(mesh, VertexTable, 0, NormalTable, 0, IndexTable, 1, GradientTable, TheThermo);
    }

    internal static unsafe void BuildMeshFromDoubles(ZalviRio.Mesh.GPolyhedron* mesh, double* VertexTable, float* NormalTable, uint* IndexTable, float* GradientTable, ZalviRio.General.Thermometer* TheThermo)
    {
        // The vertex pointer is double* here, and the flag passed with it is 1 to match.
        BuildMesh(mesh, VertexTable, 1, NormalTable, 0, IndexTable, 1, GradientTable, TheThermo);
    }

    /// <summary>
    /// The U1 marshalling attribute makes the bool cross as a single byte, 0 or 1, instead of the
    /// default four-byte form.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool HasVertices(ZalviRio.Mesh.GPolyhedron* mesh)
    {
        // True when VertexCount reports at least one vertex; a mesh with zero vertices gives
        // false.
        return VertexCount(mesh) != 0u;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool HasIndices(ZalviRio.Mesh.GPolyhedron* mesh)
    {
        // Mirrors HasVertices with IndexCount, so a mesh can have vertices but no indices and
        // return false here.
        return IndexCount(mesh) != 0u;
    }

    internal static unsafe ZalviRio.Collection.IndexTable.Iterator* InitIndexIterator(ZalviRio.Collection.IndexTable.Iterator* iterator, ZalviRio.Collection.IndexTable* TheTable, ulong TheIndx)
    {
        // The index-table iterator and table are passed through as their TableIndex forms,
        // starting at position TheIndx; the iterator pointer is returned for chaining.
        InitIndexTableIterator((ZalviRio.Collection.TableIndex.Iterator*)iterator, (ZalviRio.Collection.TableIndex*)TheTable, TheIndx);
        return iterator;
    }

    internal static unsafe ZalviRio.Collection.IndexTable.Iterator* BeginIndexIterator(ZalviRio.Collection.IndexTable* table, ZalviRio.Collection.IndexTable.Iterator* iterator)
    {
        // Same as InitIndexIterator with start index 0, but note the argument order is table
        // first, then iterator.
        InitIndexTableIterator((ZalviRio.Collection.TableIndex.Iterator*)iterator, (ZalviRio.Collection.TableIndex*)table, 0ul);
        return iterator;
    }

    internal static unsafe ZalviRio.Collection.PolyhedronTableBase* AsPolyhedronTable(ZalviRio.Collection.PolyhedronTable* table)
    {
        return (ZalviRio.Collection.PolyhedronTableBase*)table;
    }

    internal static unsafe ZalviRio.Math.GVector3* MatrixAsVector(ZalviRio.Math.Matrix3x3* matrix)
    {
        // Gives a vector view over the start of the matrix storage, with no copy, so it addresses
        // the matrix's leading components.
        return (ZalviRio.Math.GVector3*)matrix;
    }

    internal static unsafe ZalviRio.Math.Matrix3x3* Matrix3x4AsMatrix3x3(ZalviRio.Math.Matrix3x4* matrix)
    {
        // Reinterprets the 3x4 matrix as 3x3, so the result sees only the leading bytes of the 3x4
        // storage and its layout decides which entries those are.
        return (ZalviRio.Math.Matrix3x3*)matrix;
    }

    internal static unsafe void ResetCompTable(ZalviRio.Collection.CompTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe void ResetMatrix34Table(ZalviRio.Collection.Matrix34Table* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe void AddMatrix34ToTable(ZalviRio.Collection.Matrix34Table* table, ZalviRio.Math.Matrix3x4* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.Matrix34Table* ReserveMatrix34Slots(ZalviRio.Collection.Matrix34Table* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    internal static unsafe void AddCompToTable(ZalviRio.Collection.CompTable* table, ZalviRio.General.GComp* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.CompTable* ReserveCompSlots(ZalviRio.Collection.CompTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    internal static unsafe void ResetFeatureTable(ZalviRio.Collection.FeatureTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe void AddFeatureToTable(ZalviRio.Collection.FeatureTable* table, ZalviRio.Feature.MFeature* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.FeatureTable* ReserveFeatureSlots(ZalviRio.Collection.FeatureTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    internal static unsafe void FreeRawBlock(void* ipAddress)
    {
        MemoryFree(ipAddress);
    }

    internal static unsafe long FloatSpanValue(rsh.Collection.FloatSpan* span)
    {
        // Reads the first eight bytes of the span as a long; PointSpanValue, PointViewValue and
        // ExtentValue read the same way from their own types.
        return *(long*)span;
    }

    internal static unsafe long PointSpanValue(rsh.Collection.PointSpan* span)
    {
        return *(long*)span;
    }

    internal static unsafe long PointViewValue(rsh.Collection.PointView* view)
    {
        return *(long*)view;
    }

    internal static unsafe long ZeroExtent(rsh.Collection.details.Extent* extent)
    {
        // Returns 0 without reading the extent.
        return 0L;
    }

    internal static unsafe rsh.Collection.details.ExtentHolder* ClearExtent(rsh.Collection.details.ExtentHolder* holder, rsh.Collection.details.Extent ext)
    {
        *(long*)holder = 0L;
        return holder;
    }

    internal static unsafe rsh.Collection.details.Extent* ExtentSelf(rsh.Collection.details.Extent* extent)
    {
        return extent;
    }

    internal static unsafe rsh.Collection.FloatSpan* FillFloatRange(rsh.Collection.FloatSpan* span, float* ptr, long count)
    {
        // The span is filled in place through its Storage form with the pointer and element count;
        // count is a long so it matches the 64-bit extent the span stores.
        FillFloatStorage((rsh.Collection.FloatSpan.Storage*)span, ptr, count);
        return span;
    }

    internal static unsafe rsh.Collection.PointView* FillPointRange(rsh.Collection.PointView* view, ZalviRio.Point.GPointDouble* ptr, long count)
    {
        FillPointViewStorage((rsh.Collection.PointView.Storage*)view, ptr, count);
        return view;
    }

    /// <summary>
    /// Maps a negative index n to -1 - n instead of -n, so -1 becomes 0 and -5 becomes 4; this also
    /// keeps int.MinValue from overflowing, since -1 - int.MinValue is int.MaxValue, and
    /// non-negative input is returned as is.
    /// </summary>
    internal static uint AbsoluteIndex(int SignedIndex)
    {
        int index;
        if (SignedIndex >= 0)
        {
            index = SignedIndex;
        }
        else
        {
            index = -1 - SignedIndex;
        }
        return (uint)index;
    }

    internal static unsafe long ExtentValue(rsh.Collection.details.ExtentHolder* holder)
    {
        return *(long*)holder;
    }

    internal static unsafe rsh.Collection.PointSpan* FillPointSpanRange(rsh.Collection.PointSpan* span, ZalviRio.Point.GPointDouble* ptr, long count)
    {
        FillPointSpanStorage((rsh.Collection.PointSpan.Storage*)span, ptr, count);
        return span;
    }

    internal static unsafe void ResetStripeTable(ZalviRio.Collection.StripeTable* table)
    {
        ClearSimpleTable((ZalviRio.Collection.TableSimple*)table);
    }

    internal static unsafe void AddStripeToTable(ZalviRio.Collection.StripeTable* table, ZalviRio.Scanner.StripeData* AddressOfElm)
    {
        AppendToSimpleTable((ZalviRio.Collection.TableSimple*)table, AddressOfElm);
    }

    internal static unsafe ZalviRio.Collection.StripeTable* ReserveStripeSlots(ZalviRio.Collection.StripeTable* table, uint Size)
    {
        ResizeSimpleTable((ZalviRio.Collection.TableSimple*)table, Size);
        return table;
    }

    /// <summary>
    /// Computes exactly the same result as AbsoluteIndex, for example -3 gives 2 and 7 gives 7.
    /// </summary>
    internal static uint AbsoluteIndexAlt(int SignedIndex)
    {
        int index;
        if (SignedIndex >= 0)
        {
            index = SignedIndex;
        }
        else
        {
            index = -1 - SignedIndex;
        }
        return (uint)index;
    }

    internal static float AbsoluteFloat(float value)
    {
        float result;
        // -0f is not less than zero and is returned with its sign bit set, and NaN falls through
        // unchanged, because both comparisons are false.
        if (value < 0f)
        {
            result = -value;
        }
        else
        {
            result = value;
        }
        return result;
    }

    internal static unsafe ZalviRio.Math.CompressedVector32Bits* AssignCompressedVector(ZalviRio.Math.CompressedVector32Bits* target, ZalviRio.Math.CompressedVector32Bits* iObjectToCopy)
    {
        // Skipping self-assignment avoids a redundant write; the whole compressed vector is moved
        // as one 32-bit int, so its layout must be exactly four bytes.
        if (target != iObjectToCopy)
        {
            *(int*)target = *(int*)iObjectToCopy;
        }
        return target;
    }

    internal static unsafe ZalviRio.Math.CompressedVector32Bits* CopyCompressedVector(ZalviRio.Math.CompressedVector32Bits* target, ZalviRio.Math.CompressedVector32Bits* iObjectToCopy)
    {
        // Identical to AssignCompressedVector, with the same self-check and four-byte copy.
        if (target != iObjectToCopy)
        {
            *(int*)target = *(int*)iObjectToCopy;
        }
        return target;
    }

    internal static unsafe ZalviRio.Collection.LinkedClusterTable* AssignTableLink(ZalviRio.Collection.LinkedClusterTable* target, ZalviRio.Collection.LinkedClusterTable* source)
    {
        // Copies through CopyClusterTable on the ClusterTable form of both tables, so how contents
        // are copied or shared is decided by that routine.
        CopyClusterTable((ZalviRio.Collection.ClusterTable*)target, (ZalviRio.Collection.ClusterTable*)source);
        return target;
    }

    internal static unsafe ZalviRio.Collection.GenericTable* AssignTable(ZalviRio.Collection.GenericTable* target, ZalviRio.Collection.GenericTable* TableToCopy)
    {
        // Copies the element contents through CopySimpleTable and returns the target so the result
        // of the assignment can be used further.
        CopySimpleTable((ZalviRio.Collection.TableSimple*)target, (ZalviRio.Collection.TableSimple*)TableToCopy);
        return target;
    }

    internal static unsafe uint* IteratorPointer(ZalviRio.Collection.ClusterTable.Iterator* iterator)
    {
        // Reads the iterator's first field as a uint pointer, giving the element at the iterator's
        // current position.
        return *(uint**)iterator;
    }

    internal static unsafe ZalviRio.Collection.ClusterTable.Iterator* BeginClusterIterator(ZalviRio.Collection.ClusterTable* table, ZalviRio.Collection.ClusterTable.Iterator* iterator)
    {
        // Starts the cluster iterator at index 0 through the shared TableCluster initializer.
        InitClusterTableIterator((ZalviRio.Collection.TableCluster.Iterator*)iterator, (ZalviRio.Collection.TableCluster*)table, 0ul);
        return iterator;
    }

    internal static unsafe ZalviRio.Collection.ClusterTable.Iterator* InitClusterIterator(ZalviRio.Collection.ClusterTable.Iterator* iterator, ZalviRio.Collection.ClusterTable* TheTable, ulong TheIndx)
    {
        // Same initializer as BeginClusterIterator, starting at a chosen index instead of 0, with
        // the iterator as first argument.
        InitClusterTableIterator((ZalviRio.Collection.TableCluster.Iterator*)iterator, (ZalviRio.Collection.TableCluster*)TheTable, TheIndx);
        return iterator;
    }

    internal static unsafe ZalviRio.General.MGComp GcNewHelper(ZalviRio.General.GComp* ipNative)
    {
        // A null native pointer returns a null wrapper without calling CreateCompWrapper; the
        // feature overloads below pass their pointer straight on with no such check.
        if (ipNative == null)
        {
            return null;
        }
        return CreateCompWrapper(ipNative);
    }

    internal static unsafe ZalviRio.Feature.MGFeature GcNewHelper(ZalviRio.Feature.GFeature* ipNative)
    {
        return CreateFeatureWrapper(ipNative);
    }

    internal static unsafe ZalviRio.Feature.MMFeature GcNewHelper(ZalviRio.Feature.MFeature* ipNative)
    {
        return CreateMFeatureWrapper(ipNative);
    }

    internal static unsafe ZalviRio.Scanner.MIGridTable GcNewHelper(ZalviRio.Scanner.IGridTable* ipNative)
    {
        // This overload always throws, because ThrowGridTableWrap builds an exception and never
        // returns.
        return ThrowGridTableWrap(ipNative);
    }

    internal static unsafe ZalviRio.Scanner.MIGridTable ThrowGridTableWrap(ZalviRio.Scanner.IGridTable* ipNative)
    {
        // The message combines the managed target type's name with the native runtime type name,
        // taken from __RTtypeid on ipNative and read by TypeInfoName as null-terminated bytes, so
        // ipNative must point at a valid polymorphic object for the lookup to succeed.
        throw new System.Exception(string.Format("GcNew: Unable to create {0} class from {1}", typeof(ZalviRio.Scanner.MIGridTable).Name, new string(TypeInfoName((type_info*)__RTtypeid(ipNative)))));
    }

    internal static unsafe ZalviRio.Feature.MGFeature ThrowFeatureWrap(ZalviRio.Feature.GFeature* ipNative)
    {
        // Same message pattern as ThrowGridTableWrap, naming MGFeature as the target type.
        throw new System.Exception(string.Format("GcNew: Unable to create {0} class from {1}", typeof(ZalviRio.Feature.MGFeature).Name, new string(TypeInfoName((type_info*)__RTtypeid(ipNative)))));
    }

    internal static unsafe ZalviRio.Feature.MMFeature ThrowMFeatureWrap(ZalviRio.Feature.MFeature* ipNative)
    {
        // Same message pattern, naming MMFeature as the target type.
        throw new System.Exception(string.Format("GcNew: Unable to create {0} class from {1}", typeof(ZalviRio.Feature.MMFeature).Name, new string(TypeInfoName((type_info*)__RTtypeid(ipNative)))));
    }

    internal static unsafe ZalviRio.General.MGComp ThrowCompWrap(ZalviRio.General.GComp* ipNative)
    {
        // Same message pattern, naming MGComp as the target type.
        throw new System.Exception(string.Format("GcNew: Unable to create {0} class from {1}", typeof(ZalviRio.General.MGComp).Name, new string(TypeInfoName((type_info*)__RTtypeid(ipNative)))));
    }
}
