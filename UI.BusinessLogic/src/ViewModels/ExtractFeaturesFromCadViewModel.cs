/*
 * Drives the window that extracts features from CAD through a prompt workflow. The extraction mode
 * comes from the saved application settings and is written back on every change. When the window
 * is previewed, it starts a PromptWorkflow around the prompt step it was given, and the window
 * closes itself when that workflow ends. While a prompt is active, a mode change rewrites the
 * cursor text and tells an ExtractFeaturesFromCadStep that the mode changed.
 */
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.ViewModels
{
    public class ExtractFeaturesFromCadViewModel : ViewBoss
    {
        private CadExtractionMode _extractionMode;
        private IPromptStep _promptStep;

        public ExtractFeaturesFromCadViewModel(IFacade facade, IPromptStep prompt)
            : base(new WindowParameters(), null, true, true, true, false)
        {
            _promptStep = prompt;
            Facade = facade;
            // The last saved mode is restored, so the window opens in the mode used before.
            _extractionMode = OverwriteSettingsProfile<ApplicationSettings>.Instance.CadExtractionMode;
        }

        protected override System.Action PreviewShow => () =>
            {
                var preview = new PromptWorkflow(Facade,
                                                 _promptStep,
                                                 () => Strings.Feature_Extraction);
                // Ending the workflow closes this window as well.
                preview.DoWhenEnded(ForceClose);

                Facade.PromptingManager.BeginPrompt(preview);
            };

        public CadExtractionMode ExtractionMode
        {
            get
            {
                return _extractionMode;
            }
            set
            {
                // Setting the current value again does nothing: nothing is saved, the prompt is
                // not touched and no change is raised.
                if (value == _extractionMode)
                {
                    return;
                }

                _extractionMode = value;

                // The new mode is saved right away, so it survives even if the window is closed
                // mid-prompt.
                OverwriteSettingsProfile<ApplicationSettings>.Instance.CadExtractionMode = _extractionMode;

                OverwriteSettingsProfile<ApplicationSettings>.Save();

                // Both checks are needed because the next lines reach into ActivePrompt.
                if (Facade.PromptingManager.PromptingActive && Facade.PromptingManager.ActivePrompt != null)
                {
                    Facade.PromptingManager.UpdateCursor(GeneratePromptContent(ExtractionMode));
                    // Only an ExtractFeaturesFromCadStep is told about the change; any other
                    // current step gets only the new cursor text.
                    if(Facade.PromptingManager.ActivePrompt.CurrentStep is ExtractFeaturesFromCadStep step)
                    {
                        step.OnExtractModeChanged();
                    }

                }
                RaisePropertyChanged(nameof(ExtractionMode));
            }
        }

        /// <summary>
        /// Maps each mode to its instruction text. Any mode without a case gives an empty string.
        /// </summary>
        public static string GeneratePromptContent(CadExtractionMode extractionMode)
        {
            switch (extractionMode)
            {
                case CadExtractionMode.CadSurface:
                    return Strings.Select_CAD_Features_to_Extract;

                case CadExtractionMode.CadSurfacePoints:
                    return Strings.Select_Surface_Points_to_Extract;

                case CadExtractionMode.CadEdgePoints:
                    return Strings.Select_Edge_Points_to_Extract;

                case CadExtractionMode.CadGeneralSurface:
                    return Strings.Select_General_Surface_Feature;

                case CadExtractionMode.NominalGeometryFromPoints:
                    return Strings.Click_to_lay_several_points_on_a_CAD_feature_to_extract;

                default:
                    return string.Empty;
            }
        }

        public override string Title
            => Strings.Extract_From_CAD;
    }
}
