using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Optimization;
using GARSALIA.Optimization.ExtremeOptimizationMathProvider;

namespace DataMetrology.Tests
{
    /// <summary>Installs the math provider, as the program's start does, and helps build test trees.</summary>
    static class TestBuilding
    {
        static TestBuilding()
        {
            GarsaliaOptimizationMathProviderFactoryInstance.Instance = new MathProviderFactoryExtremeOptimization();
        }

        public static MetrologyBuilding New() => new MetrologyBuilding();

        /// <summary>Runs sweeps until nothing is dirty any more.</summary>
        public static void Sweep(this MetrologyBuilding bld)
        {
            for (int i = 0; i < 10 && bld.SweepUpAccumulatedDirt(false)?.Any() == true; i++)
            {
            }
        }

        /// <summary>An instrument placed at the world origin (new instruments start elsewhere).</summary>
        public static Instrument AddTestInstrument(this MetrologyBuilding bld, string name)
        {
            var inst = new Instrument();
            inst.InstTrans.SetIdentity();
            bld.AddInstrument(bld.Root, name, inst);
            return inst;
        }

        public static T Toy<T>(this Cubby c) where T : Toy => (T)c.GetToy();

        public static void Near(NVector expected, NVector actual, double tol = 1e-6)
        {
            Xunit.Assert.True(expected.Distance(actual) < tol, $"expected {expected}, got {actual}");
        }
    }
}
