/*
 * These tests cover the collection helpers Synchronize and Define on edge cases: a target list
 * that repeats an item, plain untyped lists whose items are equal boxed values, and Define over an
 * empty list.
 */
using System.Collections;
using System.Collections.Generic;
using UI.BusinessLogic;
using UI.Settings;
using Xunit;

namespace BusinessLogic.Tests
{
    public class ClrExtensionsTests
    {
        [Fact]
        public void SynchronizeTakesATargetThatListsAnItemTwice()
        {
            var current = new SafeObservableCollection<string> { "A", "B" };
            // The target repeats A, yet the result keeps one A and the order A, B.
            current.Synchronize(new List<string> { "A", "B", "A" });
            Assert.Equal(new[] { "A", "B" }, current);
        }

        [Fact]
        public void SynchronizeMatchesEqualValuesInAPlainList()
        {
            IList current = new List<object> { 1, 2 };
            // The ints are boxed separately, so matching has to go by equality rather than by
            // reference.
            current.Synchronize(new List<object> { 1, 2 });
            Assert.Equal(new List<object> { 1, 2 }, current);
        }

        [Fact]
        public void DefineOnAnEmptyListOfReferenceItemsHasNoValue()
        {
            // With no items there is nothing to define, and a reference item type gives null.
            Assert.Null(new List<string>().Define(s => s.Trim()));
        }
    }
}
