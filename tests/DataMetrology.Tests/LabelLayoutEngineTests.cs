using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class LabelLayoutEngineTests
    {
        /// <summary>
        /// A 200 by 100 board (margin 1) with two 20 by 10 labels anchored left and right of its middle: the
        /// first guess puts each label against the edge its ray meets, inside the board by half its enlarged size.
        /// </summary>
        [Fact]
        public void FirstGuess_PutsLabelsAtTheLeftAndRightEdgesInsideTheBoard()
        {
            var engine = new LabelLayoutEngine();
            engine.SetBoard(new NRectangle(new NVector2D(0, 0), new NFreeVector2D(200, 100)));
            engine.Settings.guessOnly = true;
            foreach (var x in new[] { 50.0, 150.0 })
            {
                engine.LabelSet.labels.Add(new LabelLayoutItem
                {
                    anchorPoint = new NVector2D(x, 50),
                    labelRect = new NRectangle(new NVector2D(0, 0), new NFreeVector2D(20, 10)),
                });
            }

            var result = engine.ComputeLayout();

            Assert.Equal(11, result.labels[0].labelRect.Center.x, 9);
            Assert.Equal(189, result.labels[1].labelRect.Center.x, 9);
            Assert.Equal(50, result.labels[1].labelRect.Center.y, 9);
        }
    }
}
