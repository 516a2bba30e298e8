/*
 * Keeps the user's culture name and four formatting overrides, and applies them to the whole
 * process. Any setter that changes a value calls UpdateThreadCultures. That method builds a fresh
 * CultureInfo from the stored name, patches its group, list, decimal and date formats from the
 * current overrides, and installs it everywhere. It then fires the culture-changed event. In unit
 * tests the constructor, LoadDefaults and UpdateThreadCultures return early and change nothing.
 * Data saved under an older schema has its overrides reset when it is loaded.
 */
using System.Globalization;
using UI.Localization;
using GARSALIA.Core;
using Newtonsoft.Json;
using Prism.Commands;
using GARSALIA.GDT;
using UI.Settings.Base;

namespace UI.Settings
{
    [Setting(SettingType.Application)]
    public class CultureSettings : OverwriteSettingsProfile<CultureSettings>
    {
        /// <summary>
        /// Starts equal to the code schema, so OnDeserialized sees a lower number only when
        /// deserialization supplied one from the file.
        /// </summary>
        public override ulong FileSchema { get; protected set; } = _codeSchema;
        private const int _codeSchema = 1;

        public CultureSettings()
        {
            if (Globals.InUnitTest)
                return;

            _currentCultureName = CultureInfo.CurrentCulture.Name;
            // Goes through the property, so the system culture is applied before it is stored.
            CurrentCulture = _currentCultureName;
            // Resets the four overrides. Each one that actually changes re-applies the culture
            // under the name just stored.
            LoadDefaults();
        }

        private string _currentCultureName;
        public string CurrentCulture
        {
            get => Get<string>();
            set
            {
                // UpdateThreadCultures runs before Set, but it receives the new name as an
                // argument, so it does not depend on the stored value yet.
                if (value != CurrentCulture)
                {
                    UpdateThreadCultures(value);
                    Set(value);
                }
            }
        }

        /// <summary>
        /// Not persisted. It is rebuilt from CurrentCulture and the overrides each time
        /// UpdateThreadCultures runs.
        /// </summary>
        [JsonIgnore]
        public CultureInfo Current { get; private set; }

        public DateFormat DefaultDateFormat
        {
            get => Get<DateFormat>();
            set
            {
                // A changed override re-applies the culture under the stored name, so the new
                // format takes effect at once. The same pattern is used by the other three
                // overrides.
                if (Set(value)) 
                    UpdateThreadCultures(CurrentCulture);
            }
        }

        public DecimalSeparators DecimalSeparator
        {
            get => Get<DecimalSeparators>();
            set
            {
                if (Set(value)) 
                    UpdateThreadCultures(CurrentCulture);
            }
        }

        public ListSeparators ListSeparator
        {
            get => Get<ListSeparators>();
            set
            {
                if (Set(value)) UpdateThreadCultures(CurrentCulture);
            }
        }

        public DigitGroupingSeparators DigitGroupingSeparator
        {
            get => Get<DigitGroupingSeparators>();
            set
            {
                if (Set(value)) 
                    UpdateThreadCultures(CurrentCulture);
            }
        }

        private void UpdateThreadCultures(string name)
        {
            if (Globals.InUnitTest)
                return;

            // An empty or blank name leaves the previously installed culture in place and fires no
            // event.
            if (string.IsNullOrWhiteSpace(name))
                return;

            // Passing true loads the user's system customizations for that culture first. The
            // switches below then overwrite only the fields they name.
            var cultureInfo = new CultureInfo(name, true);
            var numberFormatInfo = cultureInfo.NumberFormat;

            // An enum value with no case here leaves the culture's own group separator. The same
            // holds in the list and decimal switches below.
            switch (DigitGroupingSeparator)
            {
                case DigitGroupingSeparators.Space:
                    numberFormatInfo.NumberGroupSeparator = " ";
                    break;
                case DigitGroupingSeparators.Comma:
                    numberFormatInfo.NumberGroupSeparator = ",";
                    break;
                case DigitGroupingSeparators.Period:
                    numberFormatInfo.NumberGroupSeparator = ".";
                    break;
                case DigitGroupingSeparators.Apostrophe:
                    numberFormatInfo.NumberGroupSeparator = "'";
                    break;
            }

            switch (ListSeparator)
            {
                case ListSeparators.SemiColon:
                    cultureInfo.TextInfo.ListSeparator = ";";
                    break;
                case ListSeparators.Comma:
                    cultureInfo.TextInfo.ListSeparator = ",";
                    break;
            }

            switch (DecimalSeparator)
            {
                case DecimalSeparators.Period:
                    numberFormatInfo.NumberDecimalSeparator = ".";
                    break;
                case DecimalSeparators.Comma:
                    numberFormatInfo.NumberDecimalSeparator = ",";
                    break;
                case DecimalSeparators.Apostrophe:
                    numberFormatInfo.NumberDecimalSeparator = "'";
                    break;
            }

            // Date patterns are borrowed from a reference culture. For example,
            // DateFormat.American copies the en-US long, short and full patterns onto the user's
            // culture, which keeps its own number settings.
            CultureInfo cultureLookup = null;
            switch (DefaultDateFormat)
            {
                case DateFormat.American:
                    cultureLookup = new CultureInfo("en-US");
                    break;
                case DateFormat.International:
                    cultureLookup = new CultureInfo("fr-FR");
                    break;
                case DateFormat.Japanese:
                    cultureLookup = new CultureInfo("ja");
                    break;
            }

            // With no matching case the culture keeps its own date patterns and separator.
            if (cultureLookup != null)
            {
                cultureInfo.DateTimeFormat.LongDatePattern = cultureLookup.DateTimeFormat.LongDatePattern;
                cultureInfo.DateTimeFormat.ShortDatePattern = cultureLookup.DateTimeFormat.ShortDatePattern;
                cultureInfo.DateTimeFormat.FullDateTimePattern = cultureLookup.DateTimeFormat.FullDateTimePattern;
                // Forced to "/" for all three formats. A "/" inside the copied patterns is
                // rendered with this separator, whatever the base culture used.
                cultureInfo.DateTimeFormat.DateSeparator = "/";
            }

            // Every target gets the same instance, so formatting and localized resources agree.
            // The event fires last, after all of them are switched.
            Current                          = cultureInfo;
            Strings.Culture                  = cultureInfo;
            // The Default properties cover threads that have not had a culture set explicitly. The
            // two following lines change only the calling thread.
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
            CultureInfo.CurrentCulture               = cultureInfo;
            CultureInfo.CurrentUICulture             = cultureInfo;
            Globals.CultureChangedEvent.Fire(CultureEvents.Set, cultureInfo);
        }

        protected override ulong CodeSchema => _codeSchema;

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Data saved under schema 0 gets its four overrides reset. The stored culture name is
            // kept.
            if (FileSchema < _codeSchema)
                LoadDefaults();
            // Stamped after migration so a later save records schema 1.
            FileSchema = _codeSchema;
        }

        public void LoadDefaults()
        {
            // Under unit tests the overrides keep whatever the base storage holds for them unset,
            // and no culture is applied.
            if (Globals.InUnitTest)
                return;

            DecimalSeparator      = DecimalSeparators.Default;
            DigitGroupingSeparator = DigitGroupingSeparators.Default;
            ListSeparator         = ListSeparators.Default;
            DefaultDateFormat      = DateFormat.Default;
        }
    }
}
