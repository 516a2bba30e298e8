/*
 * Checks three point-library types on their own: points and vectors hash and compare by their
 * coordinates, the MULongIndex counter converts to and from integers and compares against signed
 * ints, and a PointSpan over pinned GPointDouble storage writes into that storage at its own
 * offset and throws past its length.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZalviRio;
using ZalviRio.Math;
using ZalviRio.Point;
using ZalviRio.Scanner;

namespace ZalviRio.Tests
{
    public class PointTypesTests
    {
        [Fact]
        public void PointsAndVectorsCompareByValue()
        {
            var seen = new HashSet<MGPointT<double>> { new MGPointT<double>(1, 2, 3) };
            Assert.Contains(new MGPointT<double>(1, 2, 3), seen);
            Assert.DoesNotContain(new MGPointT<double>(1, 2, 4), seen);

            MGVectorT<double>? normal = new MGVectorT<double>(0, 0, 1);
            Assert.Equal(normal.Value, new MGVectorT<double>(normal.Value));
            Assert.NotEqual(new MGVectorT<double>(0, 1, 0), normal.Value);
        }

        [Fact]
        public void IndexCountsAndConvertsLikeUnsignedLong()
        {
            // As the stripe filling loop does: start at (MULongIndex)0, step with += 1.
            var index = (MULongIndex)0;
            index += 1;
            index += 1;
            Assert.Equal(2ul, (ulong)index);
            // As the extraction checks do: a count against a signed minimum.
            int minPointCount = 3;
            // With the index at 2, it is below 3 and above a signed -1, while casting -1 to the
            // index type throws instead of wrapping.
            Assert.True(index < minPointCount);
            Assert.False(index < 0);
            Assert.True(index > -1);
            Assert.Throws<OverflowException>(() => (MULongIndex)(-1));
        }

        [Fact]
        public unsafe void PointSpanWritesThroughAndRefusesIndicesPastItsEnd()
        {
            var storage = new GPointDouble[4];
            fixed (GPointDouble* points = storage)
            {
                // A packet covering points 1..2 of the storage.
                var span = new PointSpan(points + 1, 2);
                // Span index 1 is storage index 2 because the span starts one element into the
                // array, and span index 2 equals its count of 2, so it is out of range.
                span[(MULongIndex)1] = new MGPointT<double>(7, 8, 9);

                Assert.Equal(9.0, storage[2].z);
                Assert.Equal(new MGPointT<double>(7, 8, 9), span[(MULongIndex)1]);
                Assert.Throws<IndexOutOfRangeException>(() => span[(MULongIndex)2]);
            }
        }
    }
}
