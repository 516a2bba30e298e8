/*
 * These tests check that GD&T checks and datums added through the command pipeline are evaluated
 * by the GD&T engine loaded at start, and that undo restores the state before each command. Each
 * test builds a facade with StartForJobs and adds fitted features whose points are placed around
 * their nominals. It calls Settle before reading any computed result, then runs commands through
 * CommandRunner. It asserts on LastEvalResults, buckets or settings, and often does so again after
 * UndoLast.
 */
using System;
using System.Collections.Generic;
using System.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.Injection;
using UI.BusinessLogic.Managers;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using Xunit;

// The facades share the one container, the provider slots and the settings: their tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BusinessLogic.Tests
{
    /// <summary>
    /// The services and engines the start sets up, and a facade as FacadeManager makes it (so that a toy
    /// finds its facade); the window-side services are null objects.
    /// </summary>
    internal static class StartForJobs
    {
        /// <summary>
        /// The configuration callback composes the PrizMetrik assembly with System.Composition and
        /// puts its IGDTAnalysis export into ProviderStubHub.GDTAnalysis, a static slot that later
        /// facades also see. Waiting for the building change queue lets the facade's own start-up
        /// changes finish before a test adds features.
        /// </summary>
        public static async Task<UI.BusinessLogic.Facade.Facade> NewFacade()
        {
            var facade = await ManagedFacade.New(c => ProviderStubHub.GDTAnalysis = new ContainerConfiguration()
                .WithAssembly(Assembly.Load("GARSALIA.GDT.PrizMetrik")).CreateContainer().GetExport<IGDTAnalysis>());
            await facade.WaitForBuildingChangeQueueToCatchUp();
            return facade;
        }
    }

    public class GdtJobsTests
    {
        /// <summary>A cone feature (fitted by the geometry engine) along z with its nominal and points on rings; ring k is moved sideways by shift(k).</summary>
        private static GeometryConstruction AddCone(MetrologyBuilding bld, string name, double z0, Func<int, double> shift)
        {
            // One cone serves as both the nominal and the source of the ring radii, so points with
            // zero shift lie exactly on the nominal surface.
            var cone = new Cone(new NTransform(new NVector(0, 0, z0), new NUnitVector(0, 0, 1)), 60, 20);
            var feature = (GeometryConstruction)bld.AddConstruction(bld.Root, name, new ConeBehavior()).GetToy();
            feature.SetNominal(new ConeToy { ConeGeom = cone });
            var inputs = feature.GetInputBucketOrAdd();
            for (int k = 0; k < 4; k++)
            {
                // For k = 0..3, h takes the values 5, 9, 13 and 17, and the radius is read from
                // the nominal cone at that distance; each point's z is z0 + h.
                double h = 5 + 4 * k, r = cone.GetRadiusAtDistanceFromVertex(h);
                for (int a = 0; a < 8; a++)
                {
                    // Eight points are placed at 45-degree steps. shift(k) is added to x only, so
                    // a constant shift moves every ring sideways by the same amount, which the fit
                    // reports as an offset axis. Names join the feature name, ring and angle
                    // index, so the first point of cone A is "A00", and each cone gets 32 points.
                    bld.AddPoint(inputs, name + k + a, new NVector(shift(k) + r * Math.Cos(a * Math.PI / 4), r * Math.Sin(a * Math.PI / 4), z0 + h));
                }
            }
            return feature;
        }

        /// <summary>Datum cone A at the origin, its points moved by shiftA, and cone B above it, whose points stand 0.01 off the nominal axis (runout 0.02 about it).</summary>
        private static async Task<(UI.BusinessLogic.Facade.Facade, GeometryConstruction a, GeometryConstruction b)> TwoCones(double shiftA = 0)
        {
            // A's rings are shifted by shiftA, and B sits at z0 = 30 with every ring 0.01 off in
            // x.
            var facade = await StartForJobs.NewFacade();
            var a = AddCone(facade.Building, "A", 0, k => shiftA);
            var b = AddCone(facade.Building, "B", 30, k => 0.01);
            // Settling here means both cones are fitted before any check is added, which the first
            // test's ComputationValid assertion relies on.
            await facade.Settle();
            return (facade, a, b);
        }

        private static async Task<GDTCheckToy> AddCheck(UI.BusinessLogic.Facade.Facade facade, GeometryConstruction feature, GDTCheckToy check)
        {
            // The settle after the command makes LastEvalResults hold the engine's evaluation
            // rather than the state from before the check existed.
            await facade.CommandRunner.Run(new AddGDTCheckCommand(facade, check, feature));
            await facade.Settle();
            return check;
        }

        /// <summary>
        /// This helper does not settle, so callers that read results after it call Settle
        /// themselves.
        /// </summary>
        private static Task AddDatum(UI.BusinessLogic.Facade.Facade facade, GeometryConstruction datum, GDTCheckToy check) =>
            facade.CommandRunner.Run(new AddGDTDatumCommand(facade, datum, null, PrescribedChild.PrimaryDatums, new List<GDTCheckToy> { check }));

        [Fact]
        public async Task AddedCheckIsEvaluatedByTheEngineAndUndoRemovesItWithItsBucket()
        {
            var (facade, a, _) = await TwoCones();
            Assert.True(a.ComputationValid, a.ReasonComputationIsInvalid);

            var check = await AddCheck(facade, a, new GDTCheckCircularityToy { Tolerance = 0.05 });

            Assert.Same(check, a.GetGDTBucket().GetChecks().Single());
            Assert.Equal(GDTResults.Status.Pass, check.LastEvalResults.OverallStatus);
            // The ring points lie exactly on circles of the nominal cone, so circularity is 0 and
            // the 0.05 tolerance passes.
            Assert.Equal(0, check.LastEvalResults.MeasuredDeviation.Value, 6);

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            // Undo removes the whole GDT bucket, so GetGDTBucket returns null rather than an empty
            // bucket.
            Assert.Null(a.GetGDTBucket());
        }

        [Fact]
        public async Task AddedDatumGivesTheRunoutItsAxis()
        {
            // the datum cone stands 0.01 off its nominal axis too: about the datum's actual axis cone B runs true
            var (facade, a, b) = await TwoCones(0.01);
            var runout = await AddCheck(facade, b, new GDTCheckCircularRunoutToy { Tolerance = 0.01 });
            // With no datum, runout is taken about the nominal axis: a 0.01 offset gives 2 × 0.01
            // = 0.02, which fails the 0.01 tolerance.
            Assert.Equal(0.02, runout.LastEvalResults.MeasuredDeviation.Value, 6);

            await AddDatum(facade, a, runout);
            await facade.Settle();

            Assert.Same(a, runout.GetDatumBucketPrimary().GetChildToysAndDrillContainers().Single());
            Assert.Equal(GDTResults.Status.Pass, runout.LastEvalResults.OverallStatus);
            // Both cones are shifted by 0.01, so B is coaxial with A's fitted axis and the
            // deviation drops to 0.
            Assert.Equal(0, runout.LastEvalResults.MeasuredDeviation.Value, 6);

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            await facade.Settle();
            Assert.Empty(runout.GetDatumBucketPrimary().GetChildToysAndDrillContainers());
            // After undo the datum is gone and the runout reads 0.02 against 0.01 again, so the
            // check fails.
            Assert.Equal(GDTResults.Status.Fail, runout.LastEvalResults.OverallStatus);
        }

        [Fact]
        public async Task ToleranceChangeIsReevaluatedAndUndone()
        {
            // shiftA defaults to 0, so B stays 0.01 off the datum axis and reads 0.02. That fails
            // at 0.01, passes at 0.05, and fails again once undo restores 0.01.
            var (facade, a, b) = await TwoCones();
            var runout = (GDTCheckBasicTolToy)await AddCheck(facade, b, new GDTCheckCircularRunoutToy { Tolerance = 0.01 });
            await AddDatum(facade, a, runout);
            await facade.Settle();

            await facade.CommandRunner.Run(new SetGDTToleranceCommand(facade, new List<GDTCheckBasicTolToy> { runout }, 0.05));
            await facade.Settle();
            Assert.Equal(GDTResults.Status.Pass, runout.LastEvalResults.OverallStatus);

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            await facade.Settle();
            Assert.Equal(0.01, runout.Tolerance);
            Assert.Equal(GDTResults.Status.Fail, runout.LastEvalResults.OverallStatus);
        }

        [Fact]
        public async Task ClearedDatumLabelTakesTheDatumOutOfItsChecks()
        {
            var (facade, a, b) = await TwoCones();
            await facade.CommandRunner.Run(new SetDatumLabelCommand(facade, a, "a"));
            // The label is entered as "a" but read back as "A", so the command stores it
            // upper-cased.
            Assert.Equal("A", ((GeometryConstructionBehaviorSettings)a.Behavior.Settings).DatumLabel);
            var runout = await AddCheck(facade, b, new GDTCheckCircularRunoutToy { Tolerance = 0.05 });
            await AddDatum(facade, a, runout);

            // An empty label removes the datum from the check's primary datum bucket, and undo
            // restores both the label and the membership.
            await facade.CommandRunner.Run(new SetDatumLabelCommand(facade, a, ""));
            Assert.Empty(runout.GetDatumBucketPrimary().GetChildToysAndDrillContainers());

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Equal("A", ((GeometryConstructionBehaviorSettings)a.Behavior.Settings).DatumLabel);
            Assert.Same(a, runout.GetDatumBucketPrimary().GetChildToysAndDrillContainers().Single());
        }

        /// <summary>A circle's position is judged across its axis: its centre stands (0.02, 0.01) off the nominal and 0.03 along the axis.</summary>
        [Fact]
        public async Task CirclePositionLeavesTheOffsetAlongTheAxisOut()
        {
            var facade = await StartForJobs.NewFacade();
            var bld = facade.Building;
            var circle = (GeometryConstruction)bld.AddConstruction(bld.Root, "C", new CircleBehavior()).GetToy();
            circle.SetNominal(new CircleToy { CircleGeom = new Circle(new NVector(0, 0, 0), new NUnitVector(0, 0, 1), 10) });
            var inputs = circle.GetInputBucketOrAdd();
            for (int a = 0; a < 8; a++)
                bld.AddPoint(inputs, "P" + a, new NVector(0.02 + 10 * Math.Cos(a * Math.PI / 4), 0.01 + 10 * Math.Sin(a * Math.PI / 4), 0.03));
            await facade.Settle();

            var position = (GDTCheckTruePositionToy)await AddCheck(facade, circle, new GDTCheckTruePositionToy { Tolerance = 0.05 });

            Assert.Equal(GDTTruePositionZoneType.Cylindrical, position.ZoneType);
            // The cylindrical zone measures twice the radial offset: 2 × sqrt(0.0004 + 0.0001) ≈
            // 0.0447, which is under 0.05. Counting the 0.03 along the axis would give 2 ×
            // sqrt(0.0014) ≈ 0.0748 instead.
            Assert.Equal(2 * Math.Sqrt(0.02 * 0.02 + 0.01 * 0.01), position.LastEvalResults.MeasuredDeviation.Value, 6);
        }

        /// <summary>The add-check dialog's view-model (its view is WPF): a new check is added on load, and Apply keeps it as one undo entry.</summary>
        [Fact]
        public async Task AddCheckDialogAddsACheckThatApplyKeeps()
        {
            var (facade, a, _) = await TwoCones();
            var dialog = new UI.BusinessLogic.ViewModels.GDTAddViewModel(facade, new List<IGDTBucket> { a });

            // Load adds the check to the feature's bucket straight away, before Apply.
            dialog.Load();
            var check = a.GetGDTBucket().GetChecks().Single();
            Assert.Same(check, dialog.GDTViewModel.CheckToys.Single());
            // Apply is cast to AsyncDelegateCommand so that the test can await it; a single undo
            // afterwards removes both the check and its bucket.
            await ((UI.BusinessLogic.ViewModels.Base.AsyncDelegateCommand<object>)dialog.Apply).ExecuteAsync(null);

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Null(a.GetGDTBucket());
        }

        /// <summary>Taking a feature's criterion out of the reported ones, and back on undo.</summary>
        [Fact]
        public async Task CriterionIsTakenOutOfReportingAndBackOnUndo()
        {
            var (facade, a, _) = await TwoCones();
            // The wrapped view model is read, and the first criterion type currently active is
            // taken so it can be switched off.
            var vm = (ICriteria)facade.WaitForToyToBeWrapped(a);
            var type = vm.ActiveCriteriaSettings.First(kv => kv.Value).Key;

            await facade.CommandRunner.Run(new SetCriteriaActiveCommand(facade, a, type, false));
            Assert.False(vm.ActiveCriteriaSettings[type]);

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.True(vm.ActiveCriteriaSettings[type]);
        }
    }
}
