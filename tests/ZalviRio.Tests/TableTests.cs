/*
 * Drives the Module1 table functions on structs over pinned arrays: a TableSimple of pointers is
 * appended to, reserved smaller, copied and cleared, and a TableCluster iterator is started at a
 * given index.
 */
using Xunit;
using ZalviRio.Collection;

namespace ZalviRio.Tests
{
    public class TableTests
    {
        [Fact]
        public unsafe void SimpleTableGrowsKeepsOrderClearsAndCopies()
        {
            TableSimple table = default;
            TableSimple copy = default;
            int[] values = new int[20];
            fixed (int* v = values)
            {
                // Each append stores the address of one element, so Items[i] must equal v + i,
                // which shows that insertion order is kept.
                for (int i = 0; i < values.Length; i++)
                {
                    Module1.AppendToSimpleTable(&table, v + i);
                }
                Assert.Equal(20u, table.Count);
                Assert.True(table.Capacity >= 20u);
                Assert.True(table.Items[0] == v && table.Items[19] == v + 19);

                // Reserving less than is held never drops elements.
                Module1.ResizeSimpleTable(&table, 4);
                Assert.Equal(20u, table.Count);

                // The copy is taken before clearing, so a copy that still holds 20 entries after
                // the clear shows that emptying the source leaves it intact.
                Module1.CopySimpleTable(&copy, &table);
                Module1.ClearSimpleTable(&table);
                Assert.Equal(0u, table.Count);
                Assert.Equal(20u, copy.Count);
                Assert.True(copy.Items[7] == v + 7);
            }
        }

        [Fact]
        public unsafe void IteratorStartsAtTheGivenIndexOrNowhere()
        {
            uint[] values = { 5, 6, 7 };
            fixed (uint* v = values)
            {
                var table = new TableCluster { Items = v, Count = 3 };
                TableCluster.Iterator it;
                Module1.InitClusterTableIterator(&it, &table, 2);
                Assert.Equal(7u, *it.Current);
                // Index 3 equals Count, one past the last element, so the iterator has no current
                // item.
                Module1.InitClusterTableIterator(&it, &table, 3);
                Assert.True(it.Current == null);
            }
        }
    }
}
