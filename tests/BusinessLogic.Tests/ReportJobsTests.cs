/*
 * Tests report and drawing commands against a facade from StartForJobs: reports and their sections
 * and items, data fields, callouts, drawing tables, page templates kept through save and reopen,
 * restored pictures and scale bars. Most tests run one command through CommandRunner, check the
 * toy tree it built, then undo the last command and check that the tree is back. The DryCannoli
 * container is shared between tests, so each stub is registered only if the type is still free,
 * and later tests reuse the first instance. One test turns Globals.InUnitTest off and turns it
 * back on in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DryIoc;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Moq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which matters here because tests change
    /// Globals.InUnitTest and register instances in the shared container.
    /// </summary>
    [Collection("Unit-test mode switched off")]
    public class ReportJobsTests
    {
        /// <summary>
        /// The report views' provider factory (a WPF part) in the container: it reports features, as the
        /// views' factory gives a construction report for each.
        /// </summary>
        private class FeatureReports : IReportProviderFactory
        {
            /// <summary>
            /// Any toy that is not a GeometryConstruction gets null, so a report built from P1 and
            /// a loose point is expected to hold only P1.
            /// </summary>
            public object GetNewProviderFromObjectType(Toy toy, IFacade facade) => toy is GeometryConstruction ? new object() : null;
        }

        /// <summary>
        /// Plain settable field, so a test can pass AddDataFieldCommand a known instance and later
        /// check with Assert.Same that the same object reached the view model.
        /// </summary>
        private class Field : IRtbCustomField
        {
            public string Description { get; set; }
            public string FieldTypeName { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Builds a fresh facade with two point constructions, P1 and P2, under the root, and
        /// settles it so both are processed before the caller's commands run.
        /// </summary>
        private static async Task<(UI.BusinessLogic.Facade.Facade, GeometryConstruction, GeometryConstruction)> FacadeWithTwoFeatures()
        {
            var facade = await StartForJobs.NewFacade();
            // The container outlives a single test, so FeatureReports is registered only once and
            // every later test uses that first instance.
            if (!DryCannoli.DryContainer.IsRegistered(typeof(IReportProviderFactory)))
            {
                DryCannoli.DryContainer.RegisterInstance<IReportProviderFactory>(new FeatureReports());
            }
            var bld = facade.Building;
            var p1 = (GeometryConstruction)bld.AddConstruction(bld.Root, "P1", new PointBehavior()).GetToy();
            var p2 = (GeometryConstruction)bld.AddConstruction(bld.Root, "P2", new PointBehavior()).GetToy();
            await facade.Settle();
            return (facade, p1, p2);
        }

        [Fact]
        public async Task CreatedReportHoldsASectionWithTheChosenFeatureAndIsWrapped()
        {
            var (facade, p1, _) = await FacadeWithTwoFeatures();
            var pointToy = facade.Building.AddPoint(facade.Building.Root, "Loose", new NVector(1, 2, 3));

            // The list mixes P1's holder with a loose point toy, to show which of the given items
            // get a report item.
            var cmd = new CreateReportCommand(facade, new[] { p1.GetFirstHolderOfMe(), pointToy });
            await facade.CommandRunner.Run(cmd);

            var report = cmd.NewToy;
            // The new report is placed directly under the root's toy.
            Assert.Same(facade.Building.Root.GetToy(), report.GetParent());
            var section = report.GetSpecificChildToysAndDrillContainers<ReportSectionToy>().Single();
            // only the reportable feature is taken in
            Assert.Same(p1, section.GetSpecificChildToysAndDrillContainers<ReportItemToy>().Single().GetItemToReport());
            Assert.IsType<ReportToyViewModel>(facade.WaitForToyToBeWrapped(report));

            // Undoing the create must remove the whole report, section and item included.
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Empty(facade.Building.Root.GetSpecificDescendentToys<ReportToy>());
        }

        [Fact]
        public async Task ReportOutsideTestModeGetsTheShippedTitlePageAndPageTemplate()
        {
            var facade = await StartForJobs.NewFacade();
            // Stands in for the program's WPF resource lookup: the start's shipped resources, linked beside the tests.
            if (!DryCannoli.DryContainer.IsRegistered(typeof(IResourceFinder)))
            {
                var resources = new Mock<IResourceFinder>();
                // Each resource URI's original string is read as a path relative to the test
                // assembly's folder, where the shipped resources are linked.
                resources.Setup(r => r.GetResourceStream(It.IsAny<Uri>()))
                    .Returns((Uri uri) => File.OpenRead(Path.Combine(Path.GetDirectoryName(typeof(ReportJobsTests).Assembly.Location), uri.OriginalString)));
                DryCannoli.DryContainer.RegisterInstance(resources.Object);
            }
            // Outside unit-test mode the create command takes the path that loads the shipped
            // title page and page template, so the flag is reset in finally for the other tests in
            // the collection.
            Globals.InUnitTest = false;
            try
            {
                // With no items given, the section's single report item is expected to be the
                // title page.
                var cmd = new CreateReportCommand(facade, null);
                await facade.CommandRunner.Run(cmd);

                var section = cmd.NewToy.GetSpecificChildToysAndDrillContainers<ReportSectionToy>().Single();
                Assert.NotNull(section.GetSectionTemplateToy());
                var template = (DrawingToyViewModel)facade.WaitForToyToBeWrapped(section.GetSectionTemplateToy());
                // The shipped page template (its content area; the title page has none).
                Assert.NotNull(template.ContentRegion);
                Assert.Equal(DrawingType.PageTemplate, template.DrawingType);
                Assert.True(template.Default);
                var titlePage = section.GetSpecificChildToysAndDrillContainers<ReportItemToy>().Single().GetItemToReport();
                Assert.Equal(DrawingType.TitlePage, ((DrawingToyViewModel)facade.WaitForToyToBeWrapped(titlePage)).DrawingType);

                // One undo is expected to remove both drawings, the page template and the title
                // page.
                await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
                Assert.Empty(facade.Building.Root.GetSpecificDescendentToys<DrawingToy>());
            }
            finally
            {
                Globals.InUnitTest = true;
            }
        }

        [Fact]
        public async Task PageTemplateSavedInAProjectOpensAgainAsAPageTemplate()
        {
            var facade = await StartForJobs.NewFacade();
            // What the facade's Page Layout entry hands its dialog, whose Save runs this command.
            await facade.CommandRunner.Run(new AddDrawingCommand(facade, ((AddDrawingUserAction)facade.UserActions.AddPageLayoutUserAction).DrawingSettings));
            var path = Path.Combine(Path.GetTempPath(), "reportjobs-" + Guid.NewGuid() + ".sai");
            await facade.Save(path);

            // Opening the file puts a new facade in the IoC container, which is why the reopened
            // project is read from IoC.GetInstance and checked with Assert.NotSame. The file is
            // deleted only after opening.
            await new OpenFileUserAction(facade, path).ExecuteAsync();
            File.Delete(path);

            var opened = IoC.GetInstance<IFacade>();
            Assert.NotSame(facade, opened);
            var template = (DrawingToyViewModel)opened.WaitForToyToBeWrapped(opened.Building.Root.GetSpecificDescendentToys<DrawingToy>().Single());
            Assert.Equal(DrawingType.PageTemplate, template.DrawingType);
        }

        [Fact]
        public async Task ReportItemIsAddedAtTheGivenPlace()
        {
            var (facade, p1, p2) = await FacadeWithTwoFeatures();
            var create = new CreateReportCommand(facade, new[] { p1.GetFirstHolderOfMe() });
            await facade.CommandRunner.Run(create);
            var section = create.NewToy.GetSpecificChildToysAndDrillContainers<ReportSectionToy>().Single();

            // Index 0 puts P2 ahead of the P1 item the report already holds, giving the order P2,
            // P1 and not P1, P2.
            await facade.CommandRunner.Run(new AddReportItemCommand(facade, section, new List<Toy> { p2 }, 0));

            Assert.Equal(new Toy[] { p2, p1 }, section.GetSpecificChildToysAndDrillContainers<ReportItemToy>().Select(i => i.GetItemToReport()));
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Same(p1, section.GetSpecificChildToysAndDrillContainers<ReportItemToy>().Single().GetItemToReport());
        }

        [Fact]
        public async Task DataFieldGoesIntoTheProjectsDataFields()
        {
            var facade = await StartForJobs.NewFacade();
            var field = new Field { Description = "Part number", FieldTypeName = "PartNumber", Value = "X-1" };

            var cmd = new AddDataFieldCommand(facade, field);
            await facade.CommandRunner.Run(cmd);

            var fieldsToy = facade.Building.Root.GetSpecificDescendentToys<DataFieldsToy>().Single();
            var vm = (DataFieldsToyViewModel)facade.WaitForToyToBeWrapped(fieldsToy);
            Assert.Same(field, vm.CustomFields.Single());
            // (undo copies the fields' view-model, whose fields the report views' text-box helper re-registers: a WPF part)
        }

        [Fact]
        public async Task CalloutIsMadeForAFeatureInACalloutGroup()
        {
            var (facade, p1, _) = await FacadeWithTwoFeatures();

            // P1 gets its callout, and the test expects that callout's parent to be a Node, the
            // group it is made in.
            var cmd = new AddCalloutCommand(facade, new List<Toy> { p1 });
            await facade.CommandRunner.Run(cmd);

            var callout = facade.Building.Root.GetSpecificDescendentToys<CalloutToy>().Single();
            Assert.Same(p1, callout.GetData());
            Assert.IsType<Node>(callout.GetParent());
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Empty(facade.Building.Root.GetSpecificDescendentToys<CalloutToy>());
        }

        [Fact]
        public async Task DrawingGetsATableReportingAFeature()
        {
            var (facade, p1, _) = await FacadeWithTwoFeatures();
            // A plain drawing, not a page template, so the check on the next lines confirms the
            // type set in the settings is kept.
            var add = new AddDrawingCommand(facade, new NewDrawingSettings { DrawingType = DrawingType.Drawing, NewDrawingName = "Sheet" });
            await facade.CommandRunner.Run(add);
            var drawing = add.NewDrawingToy;
            Assert.Equal(DrawingType.Drawing, ((DrawingToyViewModel)facade.WaitForToyToBeWrapped(drawing)).DrawingType);

            // Adding P1 to a drawing makes a DrawingTable whose items toy is a ReportItemToy that
            // reports P1.
            await facade.CommandRunner.Run(new AddDrawingItemCommand(facade, drawing, new List<Toy> { p1 }));

            var table = drawing.GetSpecificChildToysAndDrillContainers<DrawingTable>().Single();
            Assert.Same(p1, ((ReportItemToy)table.GetItemsToy()).GetItemToReport());
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            Assert.Empty(drawing.GetSpecificChildToysAndDrillContainers<DrawingTable>());
        }

        /// <summary>
        /// A picture read back from a project is rebuilt from its bytes by the image service (a WPF part), which
        /// may finish after Restore returns: the view is told when the picture is there.
        /// </summary>
        [Fact]
        public async Task RestoredPictureIsAnnouncedWhenItsBytesAreConverted()
        {
            var facade = await StartForJobs.NewFacade();
            // If an earlier test already registered the mock, that one is fetched through IoC and
            // Mock.Get, and its setup is replaced.
            if (!DryCannoli.DryContainer.IsRegistered(typeof(IBitmapImageService)))
            {
                DryCannoli.DryContainer.RegisterInstance(new Mock<IBitmapImageService>().Object);
            }
            var conversion = new TaskCompletionSource<(bool Success, object BitmapImage)>();
            // ToBitmapImage returns a task that stays pending until the test completes it, so the
            // conversion can finish only after Restore has returned.
            Mock.Get(IoC.GetInstance<IBitmapImageService>()).Setup(s => s.ToBitmapImage(It.IsAny<byte[]>())).Returns(conversion.Task);
            var picture = new ImageAnnotationViewModel(facade, new DrawingAnnotation()) { ImageData = new byte[] { 1, 2, 3 } };
            var announced = new TaskCompletionSource<object>();
            // TrySetResult is used because the Image change may be raised more than once, and only
            // the first value is kept.
            picture.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(picture.Image))
                    announced.TrySetResult(picture.Image);
            };

            picture.Restore();
            var image = new object();
            // The conversion finishes only now, after Restore, so the announcement cannot have
            // come from inside Restore.
            conversion.SetResult((true, image));

            // The 10-second delay makes the test fail instead of hanging when no Image change is
            // ever raised.
            Assert.Same(announced.Task, await Task.WhenAny(announced.Task, Task.Delay(10000)));
            Assert.Same(image, announced.Task.Result);
        }

        [Fact]
        public async Task ScaleBarScalesItsInstrumentToTheNominalLength()
        {
            var facade = await StartForJobs.NewFacade();
            var bld = facade.Building;
            var inst = new Instrument();
            // An identity transform keeps the observations where they were given, so the bar's
            // ends measure exactly 40.008 apart along X.
            inst.InstTrans.SetIdentity();
            bld.AddInstrument(bld.Root, "Tracker", inst);
            var ends = new List<Cubby>
            {
                bld.AddMeasurement(bld.Root, "End 1", new ObservationXyz { Measurement = new NVector(0, 0, 0) }, inst),
                bld.AddMeasurement(bld.Root, "End 2", new ObservationXyz { Measurement = new NVector(40.008, 0, 0) }, inst),
            };
            var add = new AddScaleBarCommand(facade, ends);
            await facade.CommandRunner.Run(add);
            var bar = add.NewToy;
            // Setting the nominal length alone changes nothing measured: the bar still reads
            // 40.008 until it is applied.
            await facade.CommandRunner.Run(new SetPropertyOrFieldCommand(facade, bar, "NominalLength", 40.0, bar));
            await facade.Settle();
            Assert.Equal(40.008, bar.MeasuredLength, 9);

            // Applying the bar scales the instrument so that the measured length matches 40, which
            // needs a factor of 40 / 40.008, about 0.9998.
            await facade.CommandRunner.Run(new ApplyScaleBarCommand(facade, new List<ScaleBarToy> { bar }));
            await facade.Settle();
            Assert.Equal(40, bar.MeasuredLength, 9);

            // Undoing the apply must restore the instrument's overall scale to 1 and the measured
            // length to 40.008.
            await facade.CommandRunner.Undoer.UndoLast.ExecuteAsync();
            await facade.Settle();
            Assert.Equal(1, inst.GetOverallInstrumentScale(), 12);
            Assert.Equal(40.008, bar.MeasuredLength, 9);
        }
    }
}
