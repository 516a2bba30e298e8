using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Moves the second cloud onto the first by best-fit points, then merges both into a new cloud;
    /// undo restores the original wedge transforms.
    /// </summary>
    public class AlignCloudToCloudCommand : CommandBase
    {
        private CombineCloudBundlesCommand _combineCmd;
        /// <summary>
        /// Upper count of points an iterative multi-point fit may discard; single-point fits ignore
        /// it.
        /// </summary>
        public double OutlierRejection = 0;
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlignCloudToCloudCommand");

        // non-command so does not undo
        private Dictionary<CloudToy, NScalingTransform> originalWedgeTransforms;

        // old to new mapping
        private Dictionary<CloudToy, NScalingTransform> computedWedgeTransforms;

        // command can be undone?
        private bool _canUndo = true;

        #region Command Overrides
        public override bool BlockDuringExecution => true;
        public override bool IsCancelable => true;
        public override int? ProgressIndicatorDelay { get; } = 0;

        #endregion Command Overrides


        /// <summary>
        /// Construct an AlignCloudToCloudCommand
        /// </summary>
        /// <param name="facade"></param>
        /// <param name="firstCloud">will be combined into a new cloud with secondCloud following best fit alignment</param>
        /// <param name="secondCloud">will be moved to match first Cloud existing position</param>
        /// <param name="bestFitPoints">points to match cloud to cloud</param>
        /// <param name="outlierRejection">outlier rejection setting, will not affect single point fits, multi point fits will look for an iterative fit that throws away as many as this number of points, while still not making the fit worse than the worst point data</param>
        public AlignCloudToCloudCommand(IFacade facade, CloudBundle firstCloud, CloudBundle secondCloud, List<BestFitPoint> bestFitPoints, double outlierRejection) : base(facade)
        {
            this.FirstCloud = firstCloud;
            this.SecondCloud = secondCloud;
            this.BestFitPoints = bestFitPoints;
            this.OutlierRejection = outlierRejection;

        }
        public override async Task Do()
        {
            // Missing clouds or an empty point list make the command a silent no-op.
            if (FirstCloud == null || SecondCloud == null || BestFitPoints == null || !BestFitPoints.Any())
            {
                return;
            }

            // toll gate out cloud alignment
            if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                throw new BusinessLogic.Base.CommandFailureException(Strings.License_does_not_include_cloud_operations);
            }

            // record new wedges to be applied with application as well as old ones for undo
            originalWedgeTransforms = SecondCloud.GetCloudsWedgeTransforms();
            _canUndo = true;

            // Runs outside the try, so an exception from the fit itself skips the rollback below.
            AlignmentResults = Facade.Building.FitCloudBundleToCloudBundleWithGuess(FirstCloud, SecondCloud, BestFitPoints, OutlierRejection, CancelToken);

            try
            {
                // Cancellation after the fit counts as failure and rolls back through Undo.
                CancelToken?.Token.ThrowIfCancellationRequested();

                logger.Trace($"Cloud To Cloud align results: {AlignmentResults}");

                if (AlignmentResults != null)
                {
                    // Read after the fit so Redo can reapply the aligned transforms without
                    // fitting again.
                    computedWedgeTransforms = SecondCloud.GetCloudsWedgeTransforms();

                    //applied actual transform already, but create combined concat for other cloud linked children to undo in this context as well
                    string name = Strings.AlignedCloud + "1";
                    _combineCmd = new CombineCloudBundlesCommand(Facade, new List<CloudBundle> { FirstCloud, SecondCloud }) { CombinedCloudName = name };
                    await this.DoNestedCommand(_combineCmd);

                    RequestDirtSweep();

                    // show toast with appropriate command-specific info
                    var toastPayload = new CloudFitSettingsShowToastPayload(Facade, AlignmentResults, Strings.Cloud_to_Cloud_Alignment, Strings.Cloud_to_Cloud_Alignment_completed_);
                    GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toastPayload);
                }
                else
                {
                    throw new BusinessLogic.Base.CommandFailureException(Strings.Cloud_to_Cloud_Alignment_failed_);
                }
            }
            catch (Exception)
            {
                // Restores the original transforms and removes any merged cloud before the
                // exception propagates.
                await Undo();
                throw;
            }
        }

        public override async Task Undo()
        {
            // Null before Do has got as far as recording transforms, so there is nothing to
            // restore.
            if (SecondCloud == null || originalWedgeTransforms == null)
            {
                return;
            }

            // The merge is undone first, while the second cloud still has its aligned transforms.
            if (_combineCmd != null)
                await _combineCmd.Undo();

            SecondCloud.SetCloudsWedgeTransforms(originalWedgeTransforms);

            //otherwise won't trigger redraws
            SecondCloud.TriggerThingChangedOnAllScansInBundle();

            RequestDirtSweep();
        }

        protected override bool Undoable
        {
            get { return _canUndo; }
        }

        public override async Task Redo()
        { 
            if (_combineCmd != null)
                await _combineCmd.Redo();

            // Checked after the merge is redone, so the merge can be reapplied even without stored
            // transforms.
            if (SecondCloud == null || computedWedgeTransforms == null)
            {
                return;
            }

            SecondCloud.SetCloudsWedgeTransforms(computedWedgeTransforms);
            SecondCloud.TriggerThingChangedOnAllScansInBundle();

            RequestDirtSweep();
        }
        public override string Description
        {
            get { return Strings.Align_Cloud_To_Cloud; }
            set { }
        }
        public CloudBundle FirstCloud { get; set; }
        public CloudBundle SecondCloud { get; set; }

        /// <summary>
        /// Fit to align Second Cloud to First Cloud
        /// </summary>
        public List<BestFitPoint> BestFitPoints {
            get; set;
        }

        /// <summary>
        /// Align results after the command has been run
        /// </summary>
        public FitResults AlignmentResults { get; set; }

    }

}
