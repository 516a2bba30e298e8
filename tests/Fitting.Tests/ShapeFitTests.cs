using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using Xunit;
using static Fitting.Tests.TestMath;

namespace Fitting.Tests
{
    public class ShapeFitTests
    {
        static readonly NTransform tilted = Frame(12, -7, 30, 20, -35, 15);

        public ShapeFitTests() { Install(); }

        /// <summary>
        /// The least-squares fits solve through the optimizer provider (the line's and circle's
        /// first guesses through its SVD), whose licence check stays in force: the stand-in
        /// refuses, so the fits stop there.
        /// </summary>
        [Fact]
        public void LeastSquaresFitsStopAtTheOptimizerLicence()
        {
            var line = GeometryFit.MakeProperFitType(new Line());
            foreach (var t in Steps(8, -40, 55)) line.points.Add(new FitPoint(Local(tilted, 0.3 * Math.Sin(t), 0, t)));
            Assert.Throws<UnauthorizedAccessException>(() => line.GuessAndRunFit());

            var plane = GeometryFit.MakeProperFitType(new Plane());
            foreach (var u in Steps(4, -20, 20))
                foreach (var v in Steps(3, -10, 15))
                    plane.points.Add(new FitPoint(Local(tilted, u, v, 0)));
            Assert.Throws<UnauthorizedAccessException>(() => plane.GuessAndRunFit());
        }

        /// <summary>
        /// Cone, ellipse, slot, torus and the non-least-squares circle go to the
        /// geometry fit provider; with none installed (the test double) every one of them fails.
        /// </summary>
        [Fact]
        public void ProviderFitsFailWithoutProvider()
        {
            var pts = Steps(12, 0, 330).Select(a => Local(tilted, 10 * Math.Cos(a * Math.PI / 180), 10 * Math.Sin(a * Math.PI / 180), a / 100)).ToList();
            var fits = new List<GeometryFit>
            {
                new ConeFit(), new EllipseFit(), new SlotFit(), new TorusFit(),
                new CircleFit { desiredFitType = CircleFit.FitType.MinCircumscribe },
            };
            foreach (var fit in fits)
            {
                foreach (var p in pts) fit.points.Add(new FitPoint(p));
                Assert.False(fit.GuessAndRunFit(), fit.GetType().Name);
                Assert.False(fit.FitSuccessful, fit.GetType().Name);
                Assert.Null(fit.GetFitResults());
            }
        }

        [Fact]
        public void FitRefusesTooFewPoints()
        {
            var fit = GeometryFit.MakeProperFitType(new Sphere());
            foreach (var p in new[] { new NVector(1, 0, 0), new NVector(0, 1, 0), new NVector(0, 0, 1) })
                fit.points.Add(new FitPoint(p));
            Assert.False(fit.GuessAndRunFit());
            Assert.Null(fit.GetFitResults());
        }
    }
}
