using System;
using System.Collections.Concurrent;
using System.Composition;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Settings;
using GARSALIA.Licensing;

namespace UI.Licensing
{
    /// <summary>
    /// A class that helps with the wrapping of license validation calls and analytics calls. This is useful for new behaviors
    /// where the dev should "plug in" a few analytics and license checks, or just one or the other.
    /// </summary>
    [Export(typeof(ILicenseAndAnalyticsWrapper))]
    [Export]
    [Shared]
    public class LicenseAndAnalyticsWrapper : GarsaliaLightVmBase, ILicenseAndAnalyticsWrapper
    {
        readonly GARSALIA.Licensing.IGarsaliaLicensing _licenseService;
        /// <summary>
        /// Holds the transaction id from the most recent begin call for each feature name, so a
        /// later end call can be paired with it. A second begin for the same name overwrites the
        /// earlier id.
        /// </summary>
        private ConcurrentDictionary<string, uint> featureTransactionIdCache = new ConcurrentDictionary<string, uint>();

        /// <summary>
        /// S'tor
        /// </summary>
        [ImportingConstructor]
        public LicenseAndAnalyticsWrapper([Import(AllowDefault = true)] IGarsaliaLicensing licenseService)
        {
            // The import allows a default, so this can be null when no licensing service is
            // exported, and every member below then throws on use.
            _licenseService = licenseService;
        }

        public string GetAlignmentAnalyticsKey(string behaviorClassName)
        {
            // Keys carry a prefix by category, so for example a class named "Level" gives
            // "Align/Level" here and "Feat/Level" from the feature key.
            return $@"Align/{behaviorClassName}";
        }

        public string GetFeatureAnalyticsKey(string behaviorClassName)
        {
            return $@"Feat/{behaviorClassName}";
        }

        public string GetInstrumentAnalyticsKey(string name)
        {
            return $@"Inst/{name}";
        }

        /// <summary>
        /// This is a simple wrapper around the GARSALIA Licens system. This is how we decide if a instrument/alignment is locked or
        /// unlocked depending on licensing
        /// </summary>
        public bool IsFeatureLicensed(string feat)
        {
            return _licenseService.IsGarsaliaFeatureAvailable(feat);
        }

        /// <summary>
        /// This is just a simpler wrapper around our license system.
        /// We need a simple interface to understand if the we are not verified and therefore
        /// in a demo under the context of not being verified. Which has blocks on any alignments etc.
        /// </summary>
        public bool IsDemoLicense()
        {
            return _licenseService.IsGarsaliaDemoLicense();
        }

        public bool IsBlockCloud()
        {
            return _licenseService.IsGarsaliaBlockCloud();
        }

        /// <summary>
        /// Helper to send exception to our license back end
        /// </summary>
        public void SignalException(string code, string description)
        {
            _licenseService.GarsaliaException(code, description);
        }

        public void SignalInstrumentUse(string instCodeName)
        {
            SignalInstrumentStart(instCodeName);
        }

        /// <summary>
        /// Helper used to signal license usage. This is different than
        /// going thru the application edition or licensing system.
        /// </summary>
        public void SignalInstrumentStart(string instCodeName)
        {
            // Null or empty names are dropped here, so no key made of a bare "Inst/" prefix is
            // ever begun.
            if (string.IsNullOrEmpty(instCodeName))
            {
                return;
            }

            var featureName = GetInstrumentAnalyticsKey(instCodeName);
            SignalFeatureStart(featureName);
        }

        public void SignalInstrumentEnd(string instCodeName)
        {
            if (string.IsNullOrEmpty(instCodeName))
            {
                return;
            }

            var featureName = GetInstrumentAnalyticsKey(instCodeName);
            SignalFeatureEnd(featureName);
        }

        public async void SignalFeatureUse(string featName)
        {
            await _SignalFeatureUseAsync(featName);
        }

        public async void SignalFeatureUseAsync(string featName)
        {
            // The task is not awaited, so the caller returns at once and any exception from the
            // background begin call goes unobserved.
            _SignalFeatureUseAsync(featName);
        }

        private Task _SignalFeatureUseAsync(string featName)
        {
            // The begin call runs on a thread-pool thread, so the id cache must tolerate calls
            // from several threads at once.
            return Task.Run(() => {
                SignalFeatureStart(featName);
            });
        }

        public void SignalFeatureStart(string featName)
        {
            uint transactionID;

            _licenseService.GarsaliaFeatureBegin(featName , out transactionID);

            // The id is stored under the feature name so that the matching end call can find it.
            featureTransactionIdCache[featName] = transactionID;
        }

        public void SignalFeatureEnd(string featName)
        {
            // An end call with no earlier begin is ignored. The entry is never removed, so a
            // repeated end call sends the same id again.
            if(featureTransactionIdCache.ContainsKey(featName))
            {
                var trans = featureTransactionIdCache[featName];

                _licenseService.GarsaliaFeatureEnd(featName, trans);
            }
        }
    }
}
