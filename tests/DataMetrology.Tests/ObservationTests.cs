/*
 * Checks that copying an observation through its constructor carries over temperature, pressure,
 * humidity and sampling RMS from the source.
 */
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class ObservationTests
    {
        [Fact]
        public void Copy_KeepsTheEnvironmentReadingsAndSamplingRms()
        {
            var source = new Observation { Name = "M1", Temperature = 20.5, Pressure = 1013.2, Humidity = 45, SamplingRms = 0.002 };

            // Name is set on the source but not asserted on the copy.
            var copy = new Observation(source);

            Assert.Equal(20.5, copy.Temperature);
            Assert.Equal(1013.2, copy.Pressure);
            Assert.Equal(45, copy.Humidity);
            Assert.Equal(0.002, copy.SamplingRms);
        }
    }
}
