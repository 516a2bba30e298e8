/*
 * Checks the point-based fits: best fits of nominal to actual points, fitting points onto a
 * projection target, and matching two point sets by their inter-point distances. Actual points are
 * the nominals pushed through one fixed rigid frame, so each test knows the exact answer a fit
 * should reach. The full fits are expected to throw from the optimizer provider, so the other
 * tests reach only the guess, the point-count check, cancellation and the matching step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using Xunit;
using static Fitting.Tests.TestMath;

namespace Fitting.Tests
{
    public class PointFitTests
    {
        /// <summary>
        /// Six non-coplanar points; index i here pairs with index i of Actuals().
        /// </summary>
        static readonly NVector[] nominals =
        {
            new NVector(0, 0, 0), new NVector(100, 3, -2), new NVector(7, 80, 5), new NVector(45, 41, 60),
            new NVector(-30, 12, 22), new NVector(66, -25, 9),
        };

        // maps nominal space onto the actual (measured) space
        static readonly NTransform nominalToActual = Frame(250, -80, 40, 12, -7, 33);

        /// <summary>
        /// Install has an empty body; calling it forces TestMath's static constructor, which
        /// installs the math provider factory before any fit is built.
        /// </summary>
        public PointFitTests() { Install(); }

        static List<NVector> Actuals() => nominals.Select(n => nominalToActual * n).ToList();

        /// <summary>
        /// Every least-squares point fit solves through the optimizer provider, whose licence check
        /// stays in force: the stand-in refuses, so the fits stop there.
        /// </summary>
        [Fact]
        public void PointFitsStopAtTheOptimizerLicence()
        {
            var fit = new BestFitPointsToPoints();
            var actuals = Actuals();
            for (int i = 0; i < nominals.Length; i++)
                fit.points.Add(new BestFitPoint("P" + i, nominals[i], actuals[i]));
            Assert.Throws<UnauthorizedAccessException>(() => fit.GuessAndRunFit());

            var pts = nominals.Select(n => new ObjFitPoint { point = n }).ToList();
            Assert.Throws<UnauthorizedAccessException>(() => new FitPointsToObjects(pts, new Corner()).RunFit());
        }

        [Fact]
        public void BestFitRefusesFewerThanThreePoints()
        {
            var fit = new BestFitPointsToPoints();
            fit.points.Add(new BestFitPoint(nominals[0], nominals[0]));
            fit.points.Add(new BestFitPoint(nominals[1], nominals[1]));
            // Two pairs are rejected with false before the optimizer is reached, since reaching it
            // would throw, and no statistics or robustness are left behind.
            Assert.False(fit.GuessAndRunFit());
            Assert.Null(fit.GetStatistics());
            Assert.Null(fit.GetRobustness());
        }

        [Fact]
        public void GuessFillsTheFrameWithPartlyWeightedPointsNotChosenYet()
        {
            var fit = new BestFitPointsToPoints();
            var actuals = Actuals();
            fit.points.Add(new BestFitPoint("P0", nominals[0], actuals[0]));
            fit.points.Add(new BestFitPoint("P1", nominals[1], actuals[1]) { weight = new NVector(1, 1, 0) });
            fit.points.Add(new BestFitPoint("P2", nominals[2], actuals[2]) { weight = new NVector(0, 1, 1) });

            // Guess returns true without the provider's exception, and its frame maps each actual
            // point back onto its nominal, so trans runs actual to nominal even with two points
            // weighted in only two axes.
            Assert.True(fit.Guess());
            for (int i = 0; i < 3; i++)
                Assert.Equal(0.0, ((NTransform)fit.trans * actuals[i]).Distance(nominals[i]), 6);
        }

        [Fact]
        public void BestFitStopsWhenCancelled()
        {
            var fit = new BestFitPointsToPoints();
            foreach (var n in nominals)
                fit.points.Add(new BestFitPoint(n, n + new NVector(1, 2, 3)));
            var cancel = new CancellationTokenSource();
            // The token is cancelled before RunFit starts, so the fit returns false instead of
            // reaching the provider and throwing.
            cancel.Cancel();
            Assert.False(fit.RunFit(cancel));
            Assert.Null(fit.GetStatistics());
        }

        [Fact]
        public void InterPointDistancesMatchEveryPointOfAMovedAndReorderedSet()
        {
            var order = new[] { 3, 0, 5, 1, 4, 2 };
            // setB[k] is the moved copy of nominal order[k]; for example setB[0] comes from
            // nominal 3.
            var setB = order.Select(i => Actuals()[i]).ToList();

            var matchup = new AutoCorrespondPointSets(nominals, setB).MatchByInterPointDistance();

            Assert.Equal(nominals.Length, matchup.Count);
            foreach (var m in matchup)
                Assert.Equal(m.Item1, order[m.Item2]);
        }

        /// <summary>Three faces of a box corner: the planes x = 0, y = 0 and z = 0.</summary>
        class Corner : IProjectionTarget
        {
            public IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null)
            {
                return measuredPts.Select(ProjectPoint).ToList();
            }

            public PointAndNormal ProjectPoint(NVector p)
            {
                // The face is the axis whose coordinate is smallest in size, which is the nearest
                // of the three planes; ties go to the earlier axis. For (5, -2, 9) face 1 is
                // chosen, giving (5, 0, 9) with normal +Y, whichever side of the plane the point
                // is on.
                var a = new[] { Math.Abs(p.x), Math.Abs(p.y), Math.Abs(p.z) };
                int face = Array.IndexOf(a, a.Min());
                var onFace = new NVector(face == 0 ? 0 : p.x, face == 1 ? 0 : p.y, face == 2 ? 0 : p.z);
                var normal = new NUnitVector(face == 0 ? 1 : 0, face == 1 ? 1 : 0, face == 2 ? 1 : 0);
                return new PointAndNormal(onFace, normal);
            }
        }
    }
}
