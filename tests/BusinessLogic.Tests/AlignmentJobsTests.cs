/*
 * Runs alignment and scan-fit commands against a fresh managed facade. The first test checks that
 * every alignment kind attaches to its instrument, that a best fit moves the instrument, and that
 * undo and redo toggle activation. The second checks that undoing a scan-pass fit leaves every
 * pass's wedge transform null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using Xunit;

namespace BusinessLogic.Tests
{
    [Collection("Managed facade")]
    public class AlignmentJobsTests
    {
        [Fact]
        public async Task AlignmentsOfEachKindAreAddedAndMadeActive()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var inst = new Instrument();
            inst.InstTrans.SetIdentity();
            bld.AddInstrument(bld.Root, "Tracker", inst);

            // Best fit is last in the array, so after the loop bestFit holds the alignment that
            // the fit below runs on.
            var kinds = new AlignmentBehavior[]
            {
                new AlignmentQuickAlign(), new AlignmentFrameToFrame(), new AlignmentFeaturePoints(), new AlignmentRelationship(), new AlignmentBestFit(),
            };
            Alignment bestFit = null;
            foreach (var kind in kinds)
            {
                var add = new AddAlignmentCommand(facade, inst, kind);
                await add.Run();
                Assert.Same(kind, add.NewToy.Behavior);
                Assert.Same(inst, add.NewToy.GetInstrument());
                bestFit = add.NewToy;
            }
            // One alignment is added per kind, so the count is the array length, five.
            Assert.Equal(kinds.Length, bld.GetAlignmentsForInstrument(inst).Count);
            var network = new AddNetworkAlignmentCommand(facade) { ActivateAfterAdd = false };
            await network.Run();
            Assert.NotNull(network.NewToy);

            // Best fit of two measured targets onto their nominals.
            var measured = bld.AddPointGroup(bld.Root, "Measured").GetToy();
            var nominals = bld.AddPointGroup(bld.Root, "Nominal").GetToy();
            bld.AddTestTarget(measured, "A", new NVector(0, 0, 0), inst);
            bld.AddTestTarget(measured, "B", new NVector(5, 0, 0), inst);
            // Measured A and B lie 5 apart along x and their nominals 5 apart along y; A sits at
            // the origin and its nominal at (1, 2, 3), so the fitted instrument translation is (1,
            // 2, 3).
            bld.AddPoint(nominals, "A", new NVector(1, 2, 3));
            bld.AddPoint(nominals, "B", new NVector(1, 7, 3));
            bestFit.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.NominalTargets).AddChild(new Cubby(nominals));
            bestFit.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.MeasuredTargets).AddChild(new Cubby(measured));
            // ToList fixes the set before the commands change activation, so that only the best
            // fit is active on the instrument when it is switched on.
            foreach (var other in bld.GetAlignmentsForInstrument(inst, true).Where(a => a != bestFit).ToList())
                await new SetAlignmentActiveCommand(facade, other, false).Run();

            await new SetAlignmentActiveCommand(facade, bestFit, true).Run();
            // Settle lets the computation finish before ComputationValid and the translation are
            // read; the invalid reason becomes the assertion message.
            await facade.Settle();
            Assert.True(bestFit.Active);
            Assert.True(bestFit.ComputationValid, bestFit.ReasonComputationIsInvalid);
            Assert.True(inst.InstTrans.GetTranslation().Distance(new NVector(1, 2, 3)) < 1e-6);

            await facade.Undo();
            Assert.False(bestFit.Active);
            await facade.Redo();
            Assert.True(bestFit.Active);
        }

        [Fact]
        public async Task FitScanPassesOnUnfittedPassesReachesTheFitAndUndoKeepsTheirWedgesNull()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var bundle = (CloudBundle)bld.AddCloudBundle(bld.Root, "Scan", true).GetToy();
            // Two passes of three points each, at x = 0 and x = 0.3.
            foreach (var x in new[] { 0.0, 0.3 })
                bld.AddCloudPoints((CloudToy)bld.AddNonMeasuredPointCloud(bundle.GetScanBucket(), "Pass").GetToy(),
                    new List<NPoint> { new NPoint(x, 0, 0), new NPoint(x, 1, 0), new NPoint(x, 0, 1) });

            var fit = new FitScanPassesCommand(facade, new List<CloudBundle> { bundle }, 0.05);
            await fit.Run();
            Assert.Null(fit.LastException);
            // The run raises nothing and gives one entry for the single bundle, and that entry is
            // null.
            Assert.Null(fit.FitResultsList.Single());
            await facade.Undo();
            // After undo both passes' wedged transforms must be null, which is compared against a
            // two-element array of nulls.
            Assert.Equal(new NScalingTransform[2], bundle.GetRawScanPasses().Select(p => p.WedgedCloudToCloudBase));
        }
    }
}
