/*
 * Drives the window that extracts geometry from a point cloud. The chosen mode is stored in the
 * application settings as the enum's name and read back at startup. Previewing starts a
 * PromptWorkflow whose step reads the mode through a delegate. Changing the mode saves it and
 * hands a duplicate of the active prompt's current step to StepCompleted.
 */
using System;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using static UI.BusinessLogic.Commands.ExtractGeometryFromCloudCommand;

namespace UI.BusinessLogic.ViewModels
{
    public class ExtractFeaturesFromCloudViewModel : ViewBoss
    {
        private ExtractionMode _extractionMode;

        public ExtractFeaturesFromCloudViewModel()
            : base(new WindowParameters(), null, true, true, true, true)
        {
            // An unreadable or missing saved value falls back to Cylinder, the settings' default.
            _extractionMode = Enum.TryParse(OverwriteSettingsProfile<ApplicationSettings>.Instance.ExtractFromCloudMode,
                                            out ExtractionMode exMode)
                                  ? exMode
                                  : ExtractionMode.Cylinder;
        }

        protected override System.Action PreviewShow => () =>
            {
                // The step gets a delegate rather than a value, so it always reads this view
                // model's current mode.
                var step = new ExtractFeaturesFromCloudStep(() => ExtractionMode);
                var preview = new PromptWorkflow(Facade,
                                                 step,
                                                 () => Strings.Extract_Geometry_from_Cloud);
                // Ending the workflow closes this window.
                preview.DoWhenEnded(ForceClose);

                Facade.PromptingManager.BeginPrompt(preview);
            };

        public ExtractionMode ExtractionMode
        {
            get
            {
                return _extractionMode;
            }
            set
            {
                if (value == _extractionMode)
                {
                    return;
                }

                _extractionMode = value;

                // Stored as the enum name, which is the form the constructor's TryParse reads
                // back.
                OverwriteSettingsProfile<ApplicationSettings>.Instance.ExtractFromCloudMode =
                    _extractionMode.ToString();

                OverwriteSettingsProfile<ApplicationSettings>.Save();

                var activePrompt = Facade.PromptingManager.ActivePrompt;

                // This is skipped when there is no active prompt or no current step, so changing
                // the mode outside a prompt only saves it.
                if (activePrompt?.CurrentStep != null)
                {
                    // A duplicate of the current step is passed to StepCompleted, so the prompt
                    // continues with a fresh copy of the same step.
                    var currStep = activePrompt.CurrentStep.Duplicate();
                    Facade.PromptingManager.ActivePrompt.StepCompleted(currStep.Yield());
                }

                RaisePropertyChanged(nameof(ExtractionMode));
            }
        }

        public override string Title
            => Strings.Extract_Geometry_from_Cloud;
    }
}
