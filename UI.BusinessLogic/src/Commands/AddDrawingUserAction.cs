/*
 * Menu entry for creating drawings, quick drawings, page templates or title pages. Its title, icon
 * and tooltip all follow DrawingSettings.DrawingType and QuickDrawing. Running it does not create
 * anything directly: it opens the document settings view, primed with these settings, and returns
 * without waiting for it. Under unit tests it does nothing. GetMenuTitle is static so that
 * AddDrawingCommand can reuse it as its Description. Every getter dereferences DrawingSettings, so
 * a null value throws NullReferenceException.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.Settings;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Settings.Base;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;
namespace UI.BusinessLogic.Commands
{
    public class AddDrawingUserAction : SubscribingUserAction
    {
        public AddDrawingUserAction(NewDrawingSettings drawingSettings)
        {
            DrawingSettings = drawingSettings;
        }

        protected override async Task OnExecute()
        {
            // Skipping here keeps tests from opening a window.
            if (Globals.InUnitTest)
                return;

            // Launch the wizard UI.
            var settingsViewModel = IoC.Current.Container.GetInstance<IDocumentSettingsViewModel>();
            settingsViewModel.InitializeForNewDrawingSettings(DrawingSettings);
            settingsViewModel.ShowAndForget();
        }      

        /// <summary>
        /// Read on every call to MenuTitle, IconResource and Tooltip, so replacing it changes all
        /// three.
        /// </summary>
        public NewDrawingSettings DrawingSettings { get; set; }

        public override string MenuTitle => GetMenuTitle(DrawingSettings);

        public override string IconResource
        {
            get
            {
                // A figure, or any type not listed, falls to the default and gets the
                // quick-drawing icon. A plain drawing gets that icon only when QuickDrawing is
                // set.
                switch (DrawingSettings.DrawingType)
                {
                    case DrawingType.Drawing:
                        if (DrawingSettings.QuickDrawing) return "CreateQuickDrawingIcon";
                        return "AddDrawingIcon";
                    case DrawingType.PageTemplate:
                        return "AddPageTemplateIcon";
                    case DrawingType.TitlePage:
                        return "AddTitlePageIcon";
                    default:
                        return "CreateQuickDrawingIcon";
                }
            }
        }

        public override string Tooltip
        {
            get
            {
                // A figure, or any type not listed, gets the plain drawing tooltip, the same one a
                // non-quick drawing uses.
                switch (DrawingSettings.DrawingType)
                {
                    case DrawingType.Drawing:
                        if (DrawingSettings.QuickDrawing) return Strings.CreateQuickDrawingTooltip;
                        return Strings.CreateDrawingTooltip;
                    case DrawingType.PageTemplate:
                        return Strings.CreatePageTemplateTooltip;
                    case DrawingType.TitlePage:
                        return Strings.CreateTitlePageTemplateTooltip;
                    default:
                        return Strings.CreateDrawingTooltip;
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as Tooltip: a figure or any other unlisted type is titled as a
        /// plain drawing.
        /// </summary>
        public static string GetMenuTitle(NewDrawingSettings dwgSettings)
        {
            switch (dwgSettings.DrawingType)
            {
                case DrawingType.Drawing:
                    if (dwgSettings.QuickDrawing) return Strings.CreateQuickDrawing;
                    return Strings.CreateDrawing;
                case DrawingType.PageTemplate:
                    return Strings.CreatePageTemplate;
                case DrawingType.TitlePage:
                    return Strings.CreateTitlePageTemplate;
                default:
                    return Strings.CreateDrawing;
            }
        }
    }
}
