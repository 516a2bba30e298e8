/*
 * Checks that TolerancedCriteriaDouble.Equals gives a result when Criteria is unset: two empty
 * instances are equal, and an empty one differs from one holding a CriteriaLength.
 */
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class TolerancedCriteriaDoubleTests
    {
        [Fact]
        public void Equals_WithNoCriterion_ComparesInsteadOfThrowing()
        {
            Assert.True(new TolerancedCriteriaDouble().Equals(new TolerancedCriteriaDouble()));
            Assert.False(new TolerancedCriteriaDouble().Equals(new TolerancedCriteriaDouble { Criteria = new CriteriaLength() }));
        }
    }
}
