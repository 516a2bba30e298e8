/*
 * Saves ImportSettings into a SegmentedSettingsFile in memory and reads it back into a fresh file.
 * The segment is stored under the type name with the settings' own schema. The test then checks
 * that the chosen field order Z, Y, X survives unchanged.
 */
using System.Collections.Generic;
using System.IO;
using GARSALIA.Core;
using GARSALIA.Data.Metrology.Import;
using UI.Settings.Base;
using Xunit;

namespace UI.Settings.Tests
{
    public class ImportSettingsTests
    {
        // Saved and read back the way JsonSettingsManager does it, but in memory.
        private static ImportSettings SaveAndLoad(ImportSettings settings)
        {
            // Both Save and Load must succeed, and the loaded segment's data must be an
            // ImportSettings, or the helper fails the test.
            using (var stm = new MemoryStream())
            {
                var file = new SegmentedSettingsFile();
                file.Segments.Add(new FileSegment { key = nameof(ImportSettings), data = settings, schema = settings.FileSchema });
                Assert.True(file.Save(stm));
                // The stream is rewound because Save left its position at the end, where Load
                // would find nothing to read.
                stm.Position = 0;
                var loaded = new SegmentedSettingsFile();
                Assert.True(loaded.Load(stm));
                return Assert.IsType<ImportSettings>(loaded.FindSegment(nameof(ImportSettings)).data);
            }
        }

        [Fact]
        public void StoredSelectedImportFormatLoadsBackAsItWasSaved()
        {
            var settings = new ImportSettings { SelectedImportFormat = new List<ImportField> { ImportField.Z, ImportField.Y, ImportField.X } };

            var loaded = SaveAndLoad(settings);

            Assert.Equal(new List<ImportField> { ImportField.Z, ImportField.Y, ImportField.X }, loaded.SelectedImportFormat);
            // The loaded settings also hold exactly two entries in ImportFormats.
            Assert.Equal(2, loaded.ImportFormats.Count);
        }
    }
}
