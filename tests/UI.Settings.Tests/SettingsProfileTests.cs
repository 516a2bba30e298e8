/*
 * These tests point the settings folder at a fresh temporary directory and turn file access on,
 * then restore both on Dispose. They save and load settings through the profile singleton, the
 * JSON manager and the SettingsManager, and check the file names and the reset to defaults.
 * Another test checks that deleting the files makes loads fall back to defaults, and that a type
 * settings never hold is refused on read. The last test checks that a changed setting publishes
 * its event through the container's aggregator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Prism.Events;
using UI.Injection;
using UI.Settings;
using UI.Settings.Base;
using Xunit;

namespace UI.Settings.Tests
{
    // One class: the profiles, Globals and IoC are process-wide, so these tests must not run side by side.
    public class SettingsProfileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "UI.Settings.Tests", Guid.NewGuid().ToString("N"));

        public SettingsProfileTests()
        {
            // This must be set before any file name is built; the file-name check compares against
            // this folder.
            Globals.SettingsFilePath = _folder;
            // The settings managers read and write nothing while a test framework is loaded.
            Globals.InUnitTest = false;
        }

        public void Dispose()
        {
            // Put back so that code running after the test writes no settings files.
            Globals.InUnitTest = true;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void ApplicationSettings_SavedOnOk_LoadBackFromTheJsonFile()
        {
            var settings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
            settings.MaxRowsPerTable = 123;
            settings.EnableAutoSave = true;

            // Unlike the profile written on change below, this one reaches disk only through this
            // call.
            Assert.True(OverwriteSettingsProfile<ApplicationSettings>.Save());

            var file = JsonSettingsManager.BuildFileName<ApplicationSettings>();
            // The file name is the type name with a leading dot and a ".settings" extension,
            // inside the settings folder.
            Assert.Equal(Path.Combine(_folder, ".ApplicationSettings.settings"), file);
            Assert.True(File.Exists(file));

            Assert.True(JsonSettingsManager.RetrieveSettings(out ApplicationSettings loaded));
            // Retrieve builds a new object from the file rather than handing back the profile's
            // instance.
            Assert.NotSame(settings, loaded);
            Assert.Equal(123, loaded.MaxRowsPerTable);
            Assert.True(loaded.EnableAutoSave);
            Assert.Equal(4ul, loaded.FileSchema);
        }

        [Fact]
        public void MeasurementLimits_LoadedBackFromTheFile_ResetToTheProgramsDefaults()
        {
            var settings = new ApplicationSettings();
            // The limits are looked up per behaviour type.
            settings.MeasurementCountLimits.Settings[typeof(PlaneBehavior)].MeasurementLimit = 11;
            Assert.True(JsonSettingsManager.SaveSettings(settings, out _));

            Assert.True(JsonSettingsManager.RetrieveSettings(out ApplicationSettings loaded));
            var plane = loaded.MeasurementCountLimits.Settings[typeof(PlaneBehavior)];
            Assert.Equal(11, plane.MeasurementLimit);
            // "Reset to defaults" brings back the program's limit for a plane, not the one saved.
            loaded.LoadDefaults();
            // plane was fetched before the reset and still shows the default, so LoadDefaults
            // changes the existing entry in place rather than swapping in a new one.
            Assert.Equal(4, plane.MeasurementLimit);
        }

        [Fact]
        public void ProfileSavedOnChange_IsGoneAfterDeleteAllSettings_AndLoadsAsDefaults()
        {
            // LicenseState is not IManuallySave: a change writes its file at once.
            OverwriteSettingsProfile<LicenseState>.Instance.LastNoticeDaysLeft = 9;
            Assert.True(JsonSettingsManager.RetrieveSettings(out LicenseState saved));
            Assert.Equal(9, saved.LastNoticeDaysLeft);

            // "Delete all settings" empties the folder the profiles are saved to.
            foreach (var file in Directory.GetFiles(Globals.SettingsFilePath))
                File.Delete(file);

            // Without a file, retrieve reports false and still yields a default object, whose
            // value is 0.
            Assert.False(JsonSettingsManager.RetrieveSettings(out LicenseState afterDelete));
            Assert.Equal(0, afterDelete.LastNoticeDaysLeft);
        }

        [Fact]
        public void SettingsFiles_LoadBackTheProgramsSettings_AndRefuseATypeTheProgramNeverStores()
        {
            // A unique marker goes into each file name, so the cleanup below deletes only this
            // test's files from the shared application-data folder.
            var marker = Guid.NewGuid().ToString("N");
            var limits = new MeasurementCountLimits();
            limits.Settings[typeof(PlaneBehavior)].MeasurementLimit = 11;
            try
            {
                Assert.True(SettingsManager.SaveSettings(limits, out _, marker));
                Assert.True(SettingsManager.SaveSettings(new DefaultColors { PlaneToyColor = Color.Teal }, out _, marker));
                Assert.True(SettingsManager.SaveSettings(new ApplicationSettings { MaxRowsPerTable = 77 }, out _, marker));

                Assert.True(SettingsManager.RetrieveSettings(out MeasurementCountLimits loadedLimits, marker));
                Assert.Equal(11, loadedLimits.Settings[typeof(PlaneBehavior)].MeasurementLimit);
                loadedLimits.SetDefaults();
                Assert.Equal(4, loadedLimits.Settings[typeof(PlaneBehavior)].MeasurementLimit);
                Assert.True(SettingsManager.RetrieveSettings(out DefaultColors loadedColors, marker));
                Assert.Equal(Color.Teal.ToArgb(), loadedColors.PlaneToyColor.ToArgb());
                Assert.True(SettingsManager.RetrieveSettings(out ApplicationSettings loadedSettings, marker));
                Assert.Equal(77, loadedSettings.MaxRowsPerTable);

                // A file naming a type that settings never hold is refused and read as defaults, as an unreadable file is.
                Assert.True(SettingsManager.SaveSettings(new Version(1, 2), out _, marker));
                // Version saves without error but is refused on read; the out value is a new
                // Version, 0.0.
                Assert.False(SettingsManager.RetrieveSettings(out Version foreign, marker));
                Assert.Equal(new Version(), foreign);

                // A JSON settings segment naming such a type is refused as well.
                using (var stream = new MemoryStream())
                {
                    new JsonSerializer().Serialize(stream, new SortedDictionary<string, int> { { "a", 1 } });
                    // The stream is rewound so that the read starts at the segment just written.
                    stream.Position = 0;
                    // Reading the written dictionary back as object fails with Newtonsoft's
                    // serialization exception.
                    Assert.Throws<Newtonsoft.Json.JsonSerializationException>(() => new JsonSerializer().Deserialize<object>(stream));
                }
            }
            finally
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Contoso Measurement", "Inspire", "Settings");
                // An absent folder means there is nothing to delete.
                foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*." + marker + ".settings") : new string[0])
                    File.Delete(file);
            }
        }

        [Fact]
        public void SettingChange_ReachesSubscriberThroughTheApplicationsAggregator()
        {
            // The settings publish through the aggregator registered in the container, so the test
            // registers one it can subscribe to.
            DryCannoli.Start();
            var aggregator = new EventAggregator();
            DryCannoli.DryContainer.RegisterInstance<IEventAggregator>(aggregator);
            var received = 0;
            // Disposing the subscription token unsubscribes, so only events raised inside the
            // block are counted.
            using (aggregator.GetEvent<AutosaveOptionChanged>().Subscribe(_ => received++))
            {
                var settings = OverwriteSettingsProfile<ApplicationSettings>.Instance;
                // Flipping the value raises one event; assigning the same value again raises none,
                // so the count is 1.
                settings.EnableAutoSave = !settings.EnableAutoSave;
                settings.EnableAutoSave = settings.EnableAutoSave; // no change, no event
            }
            Assert.Equal(1, received);
        }
    }
}
