/*
 * These tests cover ImportFileCommand on comma-separated text files. One imports named points,
 * undoes and redoes the import, exports the points to CSV, then embeds that file and extracts it
 * to compare the text. The other registers a mocked licence that blocks cloud operations and
 * checks that a cloud import fails without creating anything. Input and output files go to the
 * temp folder under GUID names and are deleted at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Import;
using GARSALIA.Licensing;
using Moq;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.Injection;
using Xunit;

namespace BusinessLogic.Tests
{
    [Collection("Managed facade")]
    public class ImportExportJobsTests
    {
        private static string TempFile(string text)
        {
            // The GUID keeps the files of different runs from colliding.
            var path = Path.Combine(Path.GetTempPath(), "importjobs-" + Guid.NewGuid() + ".txt");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The field order Name, X, Y, Z matches input lines such as "Pa,1,2,3".
        /// </summary>
        private static FileParseDetails NamedPoints(ImportType type) => new FileParseDetails
        {
            ImportType = type,
            DelimeterType = DelimeterType.Comma,
            FieldsToImport = new List<ImportField> { ImportField.Name, ImportField.X, ImportField.Y, ImportField.Z },
        };

        [Fact]
        public async Task PointsImportExportAndEmbeddedFileRoundTrip()
        {
            var facade = await ManagedFacade.New();
            var input = TempFile("Pa,1,2,3\nPb,4,5,6\n");

            var import = new ImportFileCommand(facade, input, NamedPoints(ImportType.Points), new ImportTargetOptions());
            await import.Run();
            await facade.Settle();
            Assert.Null(import.LastException);
            Assert.Contains("Pa", facade.Names());
            Assert.Contains("Pb", facade.Names());
            await facade.Undo();
            Assert.DoesNotContain("Pa", facade.Names());
            await facade.Redo();
            Assert.Contains("Pa", facade.Names());

            var output = Path.ChangeExtension(input, ".csv");
            // Export works from the toys the import created, so "Pa" and its coordinate 6 must
            // appear in the CSV.
            var toys = import.NewCubbiesCreated.Select(c => c.GetToy()).ToList();
            await new ExportPointsCommand(facade, toys, output).Run();
            var exported = File.ReadAllText(output);
            Assert.Contains("Pa", exported);
            Assert.Contains("6", exported);

            var embed = new EmbedFilesCommand(facade, new List<string> { output });
            await embed.Run();
            var embedded = (EmbeddedFileToy)embed.FirstNewCubbyCreated.GetToy();
            var extracted = output + ".out";
            await new ExtractEmbeddedFilesCommand(facade, embedded, extracted).Run();
            // The extracted file must match the exported text exactly, which shows that embedding
            // keeps the file content intact.
            Assert.Equal(exported, File.ReadAllText(extracted));
            foreach (var f in new[] { input, output, extracted })
                File.Delete(f);
        }

        [Fact]
        public async Task CloudImportIsRefusedWhenTheLicenceBlocksCloudOperations()
        {
            var facade = await ManagedFacade.New();
            var input = TempFile("1,2,3\n4,5,6\n");
            var licence = new Mock<IGarsaliaLicensing>();
            licence.Setup(l => l.IsGarsaliaBlockCloud()).Returns(true);
            DryCannoli.DryContainer.RegisterInstance(licence.Object);
            // The shipped Entitlement is a static slot shared with other tests, so it is saved
            // here and restored in the finally block, together with the licence registration.
            var shipped = ProviderStubHub.Entitlement;
            ProviderStubHub.Entitlement = new EntitlementManager();
            try
            {
                var details = NamedPoints(ImportType.CloudPoints);
                // Dropping Name leaves X, Y, Z, which matches the unnamed input lines "1,2,3".
                details.FieldsToImport.RemoveAt(0);
                var import = new ImportFileCommand(facade, input, details, new ImportTargetOptions());
                await import.Run();
                // The refusal shows up as a false LastResult and a CommandFailureException, with
                // no cubbies created.
                Assert.False(import.LastResult);
                Assert.IsType<CommandFailureException>(import.LastException);
                Assert.Empty(import.NewCubbiesCreated);
            }
            finally
            {
                ProviderStubHub.Entitlement = shipped;
                DryCannoli.DryContainer.Unregister<IGarsaliaLicensing>();
                File.Delete(input);
            }
        }
    }
}
