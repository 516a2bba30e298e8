/*
 * Checks that an ActionParamDoubleWithRange restored from saved entries without a "defaultValue"
 * entry still comes back whole. The restored parameter must keep its value, still accept a value
 * inside its range, and keep its unit type. The nested subclass makes the serialization
 * constructor reachable from the test.
 */
using System.Runtime.Serialization;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    public class ActionParamDoubleWithRangeTests
    {
        /// <summary>Restores a parameter from saved data, as a file read does.</summary>
        private sealed class Restored : ActionParamDoubleWithRange
        {
            public Restored(SerializationInfo info) : base(info, new StreamingContext()) { }
        }

        [Fact]
        public void Saved_data_without_the_default_still_restores_the_range_and_unit()
        {
            var saved = new SerializationInfo(typeof(ActionParamDoubleWithRange), new FormatterConverter());
            // The saved entries come from a real parameter with value 10, range 0.1 to 1000 and
            // unit length.
            new ActionParamDoubleWithRange("Point To Point", 10, 0.1, 1000, InstrumentActionParameter.UnitType.length).GetObjectData(saved, new StreamingContext());
            var older = new SerializationInfo(typeof(ActionParamDoubleWithRange), new FormatterConverter());
            // Every entry except "defaultValue" is copied, so older holds the saved data minus
            // that one name.
            foreach (var entry in saved)
                if (entry.Name != "defaultValue")
                    older.AddValue(entry.Name, entry.Value, entry.ObjectType);

            var restored = new Restored(older);

            Assert.Equal(10, restored.value);
            // 20 lies inside 0.1 to 1000, so SetValue is expected to accept it, which shows the
            // range was restored.
            Assert.True(restored.SetValue(20));
            Assert.Equal(InstrumentActionParameter.UnitType.length, restored.unitType);
        }
    }
}
