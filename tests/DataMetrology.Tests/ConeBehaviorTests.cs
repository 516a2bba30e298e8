using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class ConeBehaviorTests
    {
        [Fact]
        public void FitToCloud_TakesClouds()
        {
            Assert.True(new ConeBehavior { DesiredConstructionMethod = ConstructionMethod.FitToCloud }.CanUseClouds);
        }
    }
}
