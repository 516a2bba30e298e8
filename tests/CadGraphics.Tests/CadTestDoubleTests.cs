using System.Collections.Generic;
using GARSALIA.CAD;
using GARSALIA.Core;
using Xunit;

namespace CadGraphics.Tests
{
    public class CadTestDoubleTests
    {
        // The job: GARSALIA.Data.Metrology imports through the default importer, converts between model and building units
        // and projects points; the doubles answer with a model and empty, unsuccessful projections.
        [Fact]
        public void DefaultProvidersAnswerTheMetrologyCalls()
        {
            var importer = CADImporterFactoryTestDouble.GetInstance();
            Assert.True(importer.FileIsSupported("part.step"));
            Assert.False(importer.FileIsSupported(" "));

            var inch = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Inch };
            var model = importer.ImportCADFile("part.step", true, 0.001, inch, false, null, null, out var unknown);
            Assert.False(unknown);
            Assert.Equal(CADModelUnits.Unknown, model.Units);
            // Unknown units are read as millimetres.
            Assert.Equal(1 / 25.4, model.GetScaleFromCADToUnitsProfile(inch), 12);
            Assert.Equal(25.4, model.GetScaleFromUnitsProfileToCAD(inch), 12);
            Assert.Null(model.CreateMeshFromCADTessellation(inch, new CADTessellationParams(), false, System.IntPtr.Zero, out var xf));

            var proj = CADAnalysisFactoryTestDouble.GetInstance().ProjectPointsToCADModels(new[] { model }, null,
                new List<NVector> { new NVector(1, 2, 3) }, inch, 1);
            Assert.False(proj.Success);
            Assert.Empty(proj.Results);
            Assert.Null(proj.PlaneModelIntersectResults);
        }

        // Tessellation settings clamp into their ranges; equality and hashing follow the stored values.
        [Fact]
        public void TessellationParamsClampAndCompareByValue()
        {
            var p = new CADTessellationParams { ChordHeightRatio = 20, AngleToleranceDeg = 45, MaxTriangleEdgeLength = -1 };
            Assert.Equal(50, p.ChordHeightRatio);
            Assert.Equal(40, p.AngleToleranceDeg);
            Assert.Equal(-1, p.MaxTriangleEdgeLength);

            var q = new CADTessellationParams(p);
            Assert.True(p == q);
            Assert.Equal(p.GetHashCode(), q.GetHashCode());
            q.MaxTriangleEdgeLength = 2;
            Assert.True(p != q);
        }
    }
}
