/*
 * A menu action asks for a fit tolerance. On OK, it runs a command that, for each selected cloud
 * bundle, records the clouds' wedge transforms, adjusts them by fitting the clouds to each other,
 * and stores the fit results in bundle order. The action then shows one toast per bundle and
 * reports a failure wherever the result is null. Undo restores the recorded transforms.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces.Dialogs;

namespace UI.BusinessLogic.Commands
{
    public class FitScanPassesUserAction : UserAction
    {

        public FitScanPassesUserAction(Interfaces.Data.IFacade facade) : base(facade)
        {
        }
        protected override async Task OnExecute()
        {
            // Only cloud bundles in the context are used. With none selected, the command still
            // runs but produces no toasts.
            var selectedCloudBundles = ContextToys.OfType<GARSALIA.Data.Metrology.CloudBundle>().ToList();

            CloudFitSettingsViewModel editToleranceVm = new CloudFitSettingsViewModel();
            await editToleranceVm.Show();
            if (editToleranceVm.DialogResult == DialogButton.Ok)
            {
                FitScanPassesCommand cmd = new FitScanPassesCommand(Facade, selectedCloudBundles, editToleranceVm.Tolerance);

                await cmd.Run();

                // Index i pairs FitResultsList[i] with CloudBundles[i], because Do fills both in
                // the same loop order.
                for(int i=0; i<cmd.CloudBundles.Count; i++) {
                    var fitResult = cmd.FitResultsList[i];
                    string message;
                    if (fitResult == null) {
                        message = string.Format(Localization.Strings.Scan_pass_fit_for_cloud__0__failed_, cmd.CloudBundles[i].Name);
                    }
                    else {
                        message = string.Format(Localization.Strings.Scan_pass_fit_for_cloud__0__succeeded_, cmd.CloudBundles[i].Name);
                    }
                    var toast = new CloudFitSettingsShowToastPayload(Facade, fitResult, Localization.Strings.Fit_Scan_Passes, message);

                    Aggregator.GetEvent<ShowToastEvent>().Publish(toast);
                }
            }
            
        }
        public override string MenuTitle => Localization.Strings.Fit_Scan_Passes;
        public override int Priority => 2147483627;
    }
    public class FitScanPassesCommand : CommandBase
    {
        /// <summary>
        /// Transforms as they were before fitting, keyed by bundle. Do recreates this map on each
        /// run. A bundle listed twice makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<CloudBundle, Dictionary<CloudToy, GARSALIA.Core.NScalingTransform>> initialWedgeTransforms;

        /// <summary>
        /// The default of 0.05 is always replaced by the constructor's tolerance argument.
        /// </summary>
        public double FitTolerance { get; set; } = 0.05;

        public FitScanPassesCommand(Interfaces.Data.IFacade facade, List<CloudBundle> cloudBundles, double tolerance) : base(facade)
        {
            CloudBundles = cloudBundles;
            FitTolerance = tolerance;
        }

        public List<CloudBundle> CloudBundles { get; }

        public List<GARSALIA.Fitting.FitResults> FitResultsList { get; private set; }

        public override async Task Do()
        {
            initialWedgeTransforms = new Dictionary<CloudBundle, Dictionary<CloudToy, GARSALIA.Core.NScalingTransform>>();
            FitResultsList = new List<GARSALIA.Fitting.FitResults>();

            foreach (var cloudBundle in CloudBundles)
            {
                // Captured before adjustment so that Undo can put the clouds back.
                var transforms = cloudBundle.GetCloudsWedgeTransforms();
                initialWedgeTransforms.Add(cloudBundle, transforms);

                var fitResults = cloudBundle.AdjustCloudsWedgeTransformsByFittingToEachOther(FitTolerance);
                FitResultsList.Add(fitResults);

                cloudBundle.TriggerThingChangedOnAllScansInBundle();
            }
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            if (CloudBundles == null)
            {
                return;
            }

            foreach (var cloudBundle in CloudBundles)
            {
                Dictionary<CloudToy, GARSALIA.Core.NScalingTransform> value;
                // Bundles with no recorded snapshot are left unchanged.
                if(initialWedgeTransforms.TryGetValue(cloudBundle, out value))
                {
                    cloudBundle.SetCloudsWedgeTransforms(value);
                    cloudBundle.TriggerThingChangedOnAllScansInBundle();
                }
            }

            RequestDirtSweep();
        }

        public override string Description { get => Localization.Strings.Fit_Scan_Passes; set { } }
    }
}
