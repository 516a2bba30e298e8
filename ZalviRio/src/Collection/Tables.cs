/*
 * Declares the native layouts of the kernel's tables and the routines that clear, grow, copy and
 * walk them. TableSimple keeps a pointer array with a separate count and capacity. Each typed
 * table wraps exactly one such struct, so it shares that layout, and Module1's routines take
 * TableSimple* alone. Cluster and index tables hold a bare pointer and a count with no capacity,
 * so the code here only shares or iterates them and never grows them. An iterator records its
 * table, its index and a pointer to the current element, which is null past the end.
 */
namespace ZalviRio.Collection
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The kernel's simple table: a growable array of element addresses in unmanaged memory.
    /// Every typed table (points, clouds, meshes, lines...) has this layout and is handled through it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TableSimple
    {
        /// <summary>
        /// Array of Capacity slots in HGlobal memory; only the first Count hold elements, and the
        /// table stores their addresses, not the elements.
        /// </summary>
        public void** Items;
        public uint Count;
        public uint Capacity;
    }

    /// <summary>A table of uint values with an iterator on its elements.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TableCluster
    {
        /// <summary>
        /// No capacity field: the storage is sized elsewhere and only read or shared here.
        /// </summary>
        public uint* Items;
        public ulong Count;

        [StructLayout(LayoutKind.Sequential)]
        public struct Iterator
        {
            /// <summary>
            /// Points into Table-&gt;Items at Index, or null when Index is at or past Count.
            /// </summary>
            public uint* Current;
            public TableCluster* Table;
            public ulong Index;
        }
    }

    /// <summary>A table of 64-bit indices with an iterator on its elements.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TableIndex
    {
        public ulong* Items;
        public ulong Count;

        [StructLayout(LayoutKind.Sequential)]
        public struct Iterator
        {
            public ulong* Current;
            public TableIndex* Table;
            public ulong Index;
        }
    }

    /// <summary>
    /// Each wrapper has one field at offset 0, so its address can be used as the inner table's
    /// address.
    /// </summary>
    public struct GenericTable { public TableSimple Table; }
    public struct PointTable { public TableSimple Table; }
    public struct CloudTable { public TableSimple Table; }
    public struct PolyhedronTable { public TableSimple Table; }
    public struct PolyhedronTableBase { public TableSimple Table; }
    public struct MultiLineTable { public TableSimple Table; }
    public struct MultiLineTableBase { public TableSimple Table; }
    public struct UintTable { public TableSimple Table; }
    public struct StripeTable { public TableSimple Table; }
    public struct FeatureTable { public TableSimple Table; }
    public struct CompTable { public TableSimple Table; }
    public struct Matrix34Table { public TableSimple Table; }

    public struct ClusterTable
    {
        public TableCluster Table;

        public struct Iterator { public TableCluster.Iterator It; }
    }

    public struct LinkedClusterTable { public TableCluster Table; }

    public struct IndexTable
    {
        public TableIndex Table;

        public struct Iterator { public TableIndex.Iterator It; }
    }
}

/// <summary>
/// The table routines the wrapper's helpers (Module1.Additional.cs) call.
/// </summary>
internal unsafe partial class Module1
{
    internal static void ClearSimpleTable(ZalviRio.Collection.TableSimple* table)
    {
        // Only the count is reset: the storage and capacity stay for later appends, and the
        // elements themselves are not freed.
        table->Count = 0;
    }

    internal static void AppendToSimpleTable(ZalviRio.Collection.TableSimple* table, void* element)
    {
        if (table->Count == table->Capacity)
        {
            // Capacity doubles, starting at 8; appending a ninth element at Count 8 and Capacity 8
            // resizes to 16.
            ResizeSimpleTable(table, table->Capacity == 0 ? 8u : table->Capacity * 2);
        }
        // Writes slot Count, then increments it, so the new element sits at index Count - 1.
        table->Items[table->Count++] = element;
    }

    /// <summary>Reserves room for size elements; never shrinks below the current count.</summary>
    internal static void ResizeSimpleTable(ZalviRio.Collection.TableSimple* table, uint size)
    {
        if (size <= table->Capacity)
        {
            // A request at or below the capacity does nothing, so Resize(table, 0) never shrinks
            // or frees the table.
            return;
        }
        // For example, size 16 with 8-byte pointers gives 128 bytes.
        nint bytes = (nint)(size * sizeof(void*));
        // The first allocation uses AllocHGlobal; later ones use ReAllocHGlobal, which keeps the
        // existing entries.
        table->Items = table->Items == null
            ? (void**)System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes)
            : (void**)System.Runtime.InteropServices.Marshal.ReAllocHGlobal((nint)table->Items, bytes);
        table->Capacity = size;
    }

    internal static void CopySimpleTable(ZalviRio.Collection.TableSimple* target, ZalviRio.Collection.TableSimple* source)
    {
        // Clear and resize keep target's storage when it is large enough; the copy is shallow, so
        // both tables then point at the same elements.
        ClearSimpleTable(target);
        ResizeSimpleTable(target, source->Count);
        for (uint i = 0; i < source->Count; i++)
        {
            target->Items[i] = source->Items[i];
        }
        target->Count = source->Count;
    }

    /// <summary>Shares the source's elements (the cluster table does not own its storage).</summary>
    internal static void CopyClusterTable(ZalviRio.Collection.ClusterTable* target, ZalviRio.Collection.ClusterTable* source)
    {
        // Target takes source's pointer, so both read the same storage; the count is a snapshot
        // and does not follow later changes to source.
        target->Table.Items = source->Table.Items;
        target->Table.Count = source->Table.Count;
    }

    internal static void InitClusterTableIterator(ZalviRio.Collection.TableCluster.Iterator* iterator, ZalviRio.Collection.TableCluster* table, ulong index)
    {
        iterator->Table = table;
        iterator->Index = index;
        // With Count 5, index 4 points at the last element, and index 5 gives a null Current.
        iterator->Current = index < table->Count ? table->Items + index : null;
    }

    internal static void InitIndexTableIterator(ZalviRio.Collection.TableIndex.Iterator* iterator, ZalviRio.Collection.TableIndex* table, ulong index)
    {
        iterator->Table = table;
        iterator->Index = index;
        iterator->Current = index < table->Count ? table->Items + index : null;
    }
}
