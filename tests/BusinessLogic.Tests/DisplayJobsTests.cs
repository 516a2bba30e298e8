/*
 * These tests cover display-related commands on a facade: units, colorizer styles and stops,
 * colour bar, colorization mode, vector magnification and multi-item edits. Most of them run a
 * command through facade.CommandRunner, check the changed state, then undo and check that it is
 * restored. Edits typed into bindable values queue commands, so those tests wait for the queue to
 * empty before asserting. Several tests reach a toy's view model through WaitForToyToBeWrapped.
 * The last test runs a view model on its own thread with a queued synchronization context to check
 * that disposing before a show does not block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Xunit;
using Strings = UI.Localization.Strings;

namespace BusinessLogic.Tests
{
    [Collection("Unit-test mode switched off")]
    public class DisplayJobsTests
    {
        /// <summary>
        /// Builds a facade holding one point-behaviour construction named P1 and awaits Settle
        /// before returning, so callers can wrap the feature straight away.
        /// </summary>
        private static async Task<(UI.BusinessLogic.Facade.Facade, GeometryConstruction)> FacadeWithFeature()
        {
            var facade = await StartForJobs.NewFacade();
            var bld = facade.Building;
            var feature = (GeometryConstruction)bld.AddConstruction(bld.Root, "P1", new PointBehavior()).GetToy();
            await facade.Settle();
            return (facade, feature);
        }

        [Fact]
        public async Task WorkingLengthUnitChangesWhatLengthsShowAndUndoes()
        {
            var facade = await StartForJobs.NewFacade();
            // With millimetres as the working unit, one building unit (an inch) shows as 25.4.
            await facade.CommandRunner.Run(new SetWorkingLengthUnitCommand(facade, UnitOfLength.UnitType.Millimeter));
            // the building keeps lengths in inches
            Assert.Equal(25.4, facade.Building.Converter.ToDisplay(1).Value.Value, 9);

            // Switching back to inches shows 1 for 1.
            await facade.CommandRunner.Run(new SetWorkingLengthUnitCommand(facade, UnitOfLength.UnitType.Inch));
            Assert.Equal(1, facade.Building.Converter.ToDisplay(1).Value.Value, 9);

            // Undo reverts the last command, the switch to inches, so the settings' length unit
            // goes back to millimetres.
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Equal(UnitOfLength.UnitType.Millimeter, facade.Settings.UnitsProfile.LengthUnits);
        }

        [Fact]
        public async Task WorkingLengthUnitChangeRefreshesTheShownLengths()
        {
            // Made as the program makes it (unit-test mode skips the facade's unit subscription).
            Globals.InUnitTest = false;
            UI.BusinessLogic.Facade.Facade facade;
            // The finally puts unit-test mode back even if NewFacade throws, so later tests are
            // not left running in program mode.
            try { facade = await StartForJobs.NewFacade(); }
            finally { Globals.InUnitTest = true; }
            await facade.CommandRunner.Run(new SetWorkingLengthUnitCommand(facade, UnitOfLength.UnitType.Inch));
            var sphere = new SphereToy { Radius = 1 };
            facade.Building.AddToy(facade.Building.Root, "S1", sphere);
            await facade.Settle();
            var radius = ((SphereToyViewModel)facade.WaitForToyToBeWrapped(sphere)).Radius;
            // An explicit refresh gives the radius a computed display value, 1 inch shown as 1,
            // before the unit change.
            facade.RequestRefresh(radius);
            await facade.WaitForRefreshesToComplete();
            Assert.Equal(1, radius.DisplayValue.Value.Value, 9);

            // No refresh is requested here: the facade's own unit subscription must turn the same
            // radius into 25.4 mm.
            await facade.CommandRunner.Run(new SetWorkingLengthUnitCommand(facade, UnitOfLength.UnitType.Millimeter));
            await facade.WaitForRefreshesToComplete();
            Assert.Equal(25.4, radius.DisplayValue.Value.Value, 9);
        }

        [Fact]
        public async Task ProjectUnitsSavedWithoutDecimalPlacesOpenWithTheApplicationDecimalPlaces()
        {
            // The facade is started only for its setup, and the returned facade is not used.
            await StartForJobs.NewFacade();
            // Units kept by a project saved before its decimal places were kept.
            var info = new SerializationInfo(typeof(FacadeUnitsProfile), new FormatterConverter());
            info.AddValue("LengthUnits", UnitOfLength.UnitType.Millimeter);

            // The deserialization constructor is non-public, so it is called through reflection
            // with the info and a File streaming context.
            var profile = (FacadeUnitsProfile)Activator.CreateInstance(typeof(FacadeUnitsProfile), BindingFlags.Instance | BindingFlags.NonPublic,
                null, new object[] { info, new StreamingContext(StreamingContextStates.File) }, null);

            var app = OverwriteSettingsProfile<ApplicationSettings>.Instance;
            Assert.Equal(UnitOfLength.UnitType.Millimeter, profile.LengthUnits);
            // Each missing decimal-place count is taken from the application settings profile.
            Assert.Equal(app.LengthDecimalsDisplayed, profile.LengthDecimalsDisplayed);
            Assert.Equal(app.AngleDecimalsDisplayed, profile.AngleDecimalsDisplayed);
            Assert.Equal(app.UnitlessDecimalsDisplayed, profile.UnitlessDecimalsDisplayed);
        }

        [Fact]
        public async Task ColorizerStyleAndStopColourDeviationsAndUndo()
        {
            var (facade, feature) = await FacadeWithFeature();
            // The colorizer is reached through the feature's view model and its tolerance
            // settings.
            var colorizer = ((IProvideColorizationSettingsViewModel)facade.WaitForToyToBeWrapped(feature)).ToleranceSettingsBindable.Colorizer;

            await facade.CommandRunner.Run(new SetColorizerStyleCommand(facade, new List<Toy> { feature }, ColorizerStyleType.TolerancedGoNoGo));
            Assert.Equal(ColorizerStyleType.TolerancedGoNoGo, colorizer.CurrentStyleType);
            // Half the high stop lies inside the tolerance and twice it lies outside, so their
            // colours must differ.
            var high = colorizer.GetStopFromStopType(ColorizerStopType.HighTolerance).Val;
            var inside = colorizer.GetColor(high / 2);
            Assert.NotEqual(inside, colorizer.GetColor(high * 2));

            // the high tolerance stop moved below the value: it is coloured as out of tolerance
            await facade.CommandRunner.Run(new SetColorizerStopCommand(facade, new List<Toy> { feature }, ColorizerStopType.HighTolerance, high / 4));
            // With the stop at high/4, the value high/2 is above it and now takes the same
            // out-of-tolerance colour as high*2.
            Assert.Equal(colorizer.GetColor(high * 2), colorizer.GetColor(high / 2));

            // Undo restores both the stop's value and the inside colour at high/2.
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Equal(high, colorizer.GetStopFromStopType(ColorizerStopType.HighTolerance).Val);
            Assert.Equal(inside, colorizer.GetColor(high / 2));
        }

        [Fact]
        public async Task ColorizerStopUndoGivesTheStopBackItsKindOfValue()
        {
            var (facade, feature) = await FacadeWithFeature();
            var colorizer = ((IProvideColorizationSettingsViewModel)facade.WaitForToyToBeWrapped(feature)).ToleranceSettingsBindable.Colorizer;
            await facade.CommandRunner.Run(new SetColorizerStyleCommand(facade, new List<Toy> { feature }, ColorizerStyleType.TolerancedGoNoGo));
            // The stop's kind of value under the go/no-go style is recorded and must not already
            // be Custom, or the undo check below would prove nothing.
            var kind = colorizer.GetStopFromStopType(ColorizerStopType.HighTolerance).ValType;
            Assert.NotEqual(StopValDataType.Custom, kind);

            // A typed stop value is a custom number; undo gives the stop back its earlier kind.
            await facade.CommandRunner.Run(new SetColorizerStopCommand(facade, new List<Toy> { feature }, ColorizerStopType.HighTolerance, 0.01));
            Assert.Equal(StopValDataType.Custom, colorizer.GetStopFromStopType(ColorizerStopType.HighTolerance).ValType);
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            // After undo the stop has its recorded kind again, not Custom.
            Assert.Equal(kind, colorizer.GetStopFromStopType(ColorizerStopType.HighTolerance).ValType);
        }

        [Fact]
        public async Task ColorizationSelectorNamesTheStyleWithWarningsAndPickingItGivesItsStops()
        {
            var (facade, feature) = await FacadeWithFeature();
            var settings = ((IProvideColorizationSettingsViewModel)facade.WaitForToyToBeWrapped(feature)).ToleranceSettingsBindable;
            var selector = ((ColorizerBindable)settings.ColorizerBindable).ColorizerStyle;
            // A pick made while the properties refresh is taken as the refresh's own and runs no command.
            await facade.WaitForRefreshesToComplete();

            // The option is found by its translated display name through OptionName, and Single
            // fails if no option or more than one option carries that name.
            var named = (ColorizerStyleType)selector.AvailableOptionsList.Single(o => selector.OptionName(o) == Strings.Toleranced_Go_NoGo_WithWarning.Translate());
            // Setting CurrentSelection counts as a user pick and queues a command, which the next
            // line waits for.
            selector.CurrentSelection = named;
            await facade.CommandRunner.WaitForQueueToEmpty();

            Assert.Equal(named, settings.Colorizer.CurrentStyleType);
            // The warning style brings its own stops, among them a low warning stop.
            Assert.Contains(settings.Colorizer.WorkingStyle.Stops, s => s.StopType == ColorizerStopType.LowWarning);
        }

        [Fact]
        public async Task PercentOfToleranceTypedPastItsLimitIsStoredAtTheLimit()
        {
            var (facade, feature) = await FacadeWithFeature();
            var settings = ((IProvideColorizationSettingsViewModel)facade.WaitForToyToBeWrapped(feature)).ToleranceSettingsBindable;
            var percent = ((ColorizerBindable)settings.ColorizerBindable).HighLimitWrapper.PercentOfTolerance;
            // The refresh loads the current percentage, so the typed text below is taken as a user
            // edit.
            facade.RequestRefresh(percent);
            await facade.WaitForRefreshesToComplete();

            // The field takes 0 to 1000 percent; more is brought down to 1000.
            percent.BindableText = "1500";
            await facade.CommandRunner.WaitForQueueToEmpty();

            // 1500 is above the 1000 limit, so 1000 is stored.
            Assert.Equal(1000, settings.Colorizer.PercentOfHighTolerance, 9);
        }

        [Fact]
        public async Task ColourBarIsShownForAFeatureAndHiddenOnUndo()
        {
            var (facade, feature) = await FacadeWithFeature();
            // The overlay is built on the main graphics settings and is passed to the command that
            // toggles it.
            var overlay = new ColorBarOverlay(facade, facade.MainGraphicSettings);

            await facade.CommandRunner.Run(new ToggleShowColorbarCommand(facade, new List<Toy> { feature }, true, overlay));
            Assert.True(overlay.IsColorbarVisible(feature));

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.False(overlay.IsColorbarVisible(feature));
        }

        [Fact]
        public async Task ColorizationModeOfACloudIsSetAndUndoneToTheDefault()
        {
            var facade = await StartForJobs.NewFacade();
            var cloud = (CloudToy)facade.Building.AddNonMeasuredPointCloud(facade.Building.Root, "Cloud").GetToy();
            var settings = facade.MainGraphicSettings;
            // The cloud's default mode is captured so undo can be checked against it.
            var before = settings.CurrentColorizationMode(cloud);

            // The cloud is passed as regional values, since that is what the command takes.
            await facade.CommandRunner.Run(new SetColorizationForToysOnGraphicsPaneCommand(facade, new List<IRegionalValues> { cloud }, ColorizationMode.Colored, settings));
            Assert.Equal(ColorizationMode.Colored, settings.CurrentColorizationMode(cloud));

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Equal(before, settings.CurrentColorizationMode(cloud));
        }

        [Fact]
        public async Task VectorMagnificationIsSetOnTheFeatureAndUndone()
        {
            var (facade, feature) = await FacadeWithFeature();
            var vm = (IVectorGroupSettingsProvider)facade.WaitForToyToBeWrapped(feature);
            var before = vm.VectorGroupSettings.Magnification;

            // Magnification is set through the view model's vector group settings.
            await facade.CommandRunner.Run(new SetVectorMagnificationCommand(facade, new[] { vm }, 50));
            Assert.Equal(50, vm.VectorGroupSettings.Magnification);

            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Equal(before, vm.VectorGroupSettings.Magnification);
        }

        [Fact]
        public async Task PickingAnItemInACollectionRunsItsCommand()
        {
            var (facade, feature) = await FacadeWithFeature();
            // The options are P1 and Datum, and the current value is read from the feature's name
            // each time.
            var names = new CollectionValue<string>(() => new[] { "P1", "Datum" }, () => feature.Name);
            // A user pick turns into a command that writes the picked text into the feature's
            // Name.
            names.OnUserChanged = () => new SetPropertyOrFieldCommand(facade, feature, nameof(feature.Name), names.CurrentSelection, feature);

            // Setting the selection runs OnUserChanged and queues the command, so the queue is
            // awaited before the name is checked.
            names.CurrentSelection = "Datum";
            await facade.CommandRunner.WaitForQueueToEmpty();

            Assert.Equal("Datum", feature.Name);
        }

        [Fact]
        public async Task OverallWeightIsEditedThroughItsComponentWrapper()
        {
            var facade = await StartForJobs.NewFacade();
            var weight = new WeightToyVector(2.0);
            facade.Building.AddWeight(facade.Building.Root, "W1", weight);
            await facade.Settle();
            // The wrapper edits the weight's overall component, and its always-true delegate is
            // the first predicate argument.
            var overall = new ComponentWrapper(facade, weight, () => true, ComponentDirection.Overall);

            // Typing 3 as the overall value sets OverallWeight to 3.
            overall.ComponentValue.BindableText = "3";
            await facade.CommandRunner.WaitForQueueToEmpty();
            Assert.Equal(3.0, weight.OverallWeight);

            // The refresh loads UsingComponent's current state. Turning it off then queues a
            // command that leaves OverallWeight at 0.
            overall.UsingComponent.ProcessorRefresh();
            overall.UsingComponent.DisplayValue = false;
            await facade.CommandRunner.WaitForQueueToEmpty();
            Assert.Equal(0.0, weight.OverallWeight);
        }

        [Fact]
        public async Task NumbersTypedOverDifferingWeightsSetThemAll()
        {
            var facade = await StartForJobs.NewFacade();
            // Both weights are 1 overall, but their vectors have X of 0 and 2, so the X values
            // differ.
            var weights = new[] { new WeightToyVector(1.0, new NVector(0, 1, 1)), new WeightToyVector(1.0, new NVector(2, 1, 1)) };
            foreach (var w in weights)
                facade.Building.AddWeight(facade.Building.Root, "W", w);
            await facade.Settle();
            var values = weights.Select(w => new ComponentWrapper(facade, w, () => true, ComponentDirection.X).ComponentValue).ToList();
            // The multi-value combines the two X values, and QuietPanel stands in as a panel that
            // does nothing on refresh.
            var both = new MultiUnitlessValue(facade, values, weights, () => new QuietPanel());
            Assert.True(both.RepresentsDifferentValues);

            // The differing X weights show as 0; typing 0 still sets every one of them.
            both.BindableText = "0";
            await facade.CommandRunner.WaitForQueueToEmpty();
            // Both X components become 0, including the one that was already 0.
            Assert.All(weights, w => Assert.Equal(0.0, w.ComponentWeights.X));

            // So does a percentage.
            weights[1].OverallWeight = 0.5;
            var percents = weights.Select(w =>
            {
                // Each percentage reads its own weight's OverallWeight, and its command writes the
                // typed BuildingValue back to that property.
                var p = new PercentageValue(() => facade, () => "W", DisplayPropertyTooltip.None, false, true) { DataSource = () => w.OverallWeight };
                p.OnUserChanged = () => new SetPropertyOrFieldCommand(facade, w, nameof(w.OverallWeight), p.BuildingValue, w);
                return p;
            }).ToList();
            var bothPercents = new MultiPercentageValue(facade, percents, weights, () => new QuietPanel());
            Assert.True(bothPercents.RepresentsDifferentValues);
            bothPercents.BindableText = "0";
            await facade.CommandRunner.WaitForQueueToEmpty();
            Assert.All(weights, w => Assert.Equal(0.0, w.OverallWeight));
        }

        [Fact]
        public async Task RotationTypedOverDifferingCylindersSetsThemAll()
        {
            var facade = await StartForJobs.NewFacade();
            var cylinders = new[] { new CylinderToy(), new CylinderToy() };
            foreach (var c in cylinders)
                facade.Building.AddToy(facade.Building.Root, "C", c);
            // The second cylinder gets a transform that differs from the first one's default, so
            // the combined value below reports differing values.
            cylinders[1].Transform = new NTransform(30, 0, 0);
            await facade.Settle();
            var values = cylinders.Select(c => ((CylinderToyViewModel)facade.WaitForToyToBeWrapped(c)).Transform).ToList();
            // Each Transform value is refreshed so it holds the cylinder's current transform
            // before the values are combined.
            values.ForEach(v => v.ProcessorRefresh());
            var both = new MultiTransformValue(facade, values, cylinders, () => new QuietPanel());
            Assert.True(both.RepresentsDifferentValues4);

            // The first cylinder already has rotation X 0; typing 0 still sets the other one.
            both.BindableText4 = "0";
            await facade.CommandRunner.WaitForQueueToEmpty();
            // Both cylinders end with rotation X of 0, to 9 decimals.
            Assert.All(cylinders, c => Assert.Equal(0.0, c.Transform.GetRotation().rX, 9));
        }

        /// <summary>
        /// A region's view-model shown and then disposed on the UI thread before the UI thread has run the show:
        /// the dispose does not wait for work only that thread can do, and the show then puts up no view.
        /// </summary>
        [Fact]
        public void RegionViewModelDisposedOnTheUiThreadBeforeItsShowRunsDoesNotHang()
        {
            // Assigned on the worker thread and read here only after Join, so the read sees the
            // task Show returned.
            Task shown = null;
            // The thread plays the UI thread: work posted to its synchronization context waits in
            // PostedWork until RunAll drains it.
            var uiThread = new Thread(() =>
            {
                var posted = new PostedWork();
                SynchronizationContext.SetSynchronizationContext(posted);
                // The shared dispatcher is pointed at this thread's context, and the finally below
                // clears it again.
                GarsaliaLightVmBase.Dispatcher = new ContextDispatcher();
                var vm = new StatusRegionViewModel();
                // Show posts its work to the queue, and that work has not run yet.
                shown = vm.Show();
                // Dispose runs while the show is still queued, and it must return without waiting
                // for the queue.
                vm.Dispose();
                // The queued show runs only now, after Dispose, and must complete without putting
                // up a view.
                posted.RunAll();
            }) { IsBackground = true };
            try
            {
                uiThread.Start();
                // If Join times out after 10 seconds, the thread is still stuck in Dispose or
                // RunAll.
                Assert.True(uiThread.Join(TimeSpan.FromSeconds(10)), "dispose blocked the UI thread");
                Assert.Equal(TaskStatus.RanToCompletion, shown.Status);
            }
            finally
            {
                // The static dispatcher is reset even when an assert fails, so other tests do not
                // inherit it.
                GarsaliaLightVmBase.Dispatcher = null;
            }
        }

        /// <summary>
        /// This synchronization context queues posted callbacks instead of running them, and Send
        /// keeps the base class's synchronous behaviour.
        /// </summary>
        private class PostedWork : SynchronizationContext
        {
            private readonly Queue<Action> _work = new Queue<Action>();
            public override void Post(SendOrPostCallback d, object state) => _work.Enqueue(() => d(state));
            public void RunAll()
            {
                // The loop runs until the queue is empty, so work that is posted while earlier
                // work runs is also executed.
                while (_work.Count > 0)
                    _work.Dequeue()();
            }
        }

        /// <summary>
        /// A minimal ViewBoss for the StatusBar region that reacts to no unit, working-frame or
        /// options events and does not manage the facade.
        /// </summary>
        private class StatusRegionViewModel : ViewBoss
        {
            public StatusRegionViewModel() : base(regionName: "StatusBar", reactToUnitChangeEvent: false,
                reactToWorkingFrameChangeEvent: false, reactToApplicationOptionsChangeEvent: false, manageFacade: false) { }
        }

        /// <summary>
        /// A panel that does nothing, so the multi-value wrappers can be built without a view.
        /// </summary>
        private class QuietPanel : IMultiPanel
        {
            public void ProcessorRefresh() { }
            public void SuppressMultiEditRefreshes() { }
            public Task EnableMultiEditRefreshes() => Task.CompletedTask;
            public void RemoveItemFromPanel(IToyViewModel toyVmToRemove) { }
        }
    }
}
