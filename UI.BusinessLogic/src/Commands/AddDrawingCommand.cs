/*
 * Undoable command that adds a drawing, figure, page template or title page under a named group of
 * the building root. It uses nested commands to find or create the parent group. It then adds the
 * drawing cubby and, for page templates, a placeholder annotation. Next it waits for the view
 * model to wrap the new toy, so it can apply the drawing type and page size from the page layout
 * settings. For quick drawings it also adds a graphical view.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;
namespace UI.BusinessLogic.Commands
{
    public class AddDrawingCommand : CommandWithCubbyResultsBase
    {
        public AddDrawingCommand(IFacade facade, NewDrawingSettings settings) : base(facade)
        {
            _settings = settings;
        }

        /// <summary>
        /// Set by Do once the cubby is added; it stays null before the command runs, or if the
        /// added cubby's toy is not a DrawingToy.
        /// </summary>
        public DrawingToy NewDrawingToy { get; set; }

        public override async Task Do()
        {
            SignalAnalytics("Drawing");

            // Drawings and figures go under the drawings group. Every other type, including page
            // templates and title pages, goes under the report templates group. In both cases the
            // group is created if it is missing.
            Node reportsNode;
            if (_settings.DrawingType == DrawingType.Drawing || _settings.DrawingType == DrawingType.Figure)
            {
                var getCmd = new GetOrAddNamedGroupCommand(Facade, Facade.Building.Root, GroupNodeName.DrawingsNode, null, false);
                await DoNestedCommand(getCmd);
                reportsNode = getCmd.ResultNode;
            }
            else
            {
                var getTemplateCmd = new GetOrAddNamedGroupCommand(Facade, Facade.Building.Root, GroupNodeName.ReportTemplates, null, false);
                await DoNestedCommand(getTemplateCmd);
                reportsNode = getTemplateCmd.ResultNode;
            }


            // When no name is given, the name is the localized type name followed by "1", for
            // example the Figure string plus "1". A type not listed in the switch keeps the empty
            // initial value.
            string theName = string.Empty;
            if (_settings.NewDrawingName == null)
            {
                switch (_settings.DrawingType)
                {
                    case DrawingType.Drawing:
                        theName = Strings.Drawing + "1";
                        break;
                    case DrawingType.Figure:
                        theName = Strings.Figure + "1";
                        break;
                    case DrawingType.PageTemplate:
                        theName = Strings.Page_Layout + "1";
                        break;
                    case DrawingType.TitlePage:
                        theName = Strings.Title_Page + "1";
                        break;
                }
            }
            else
                theName = _settings.NewDrawingName;

            var cubby = Facade.Building.AddDrawing(reportsNode, theName, new DrawingToy());
            // Registering the cubby with undo lets the command's undo remove the added drawing.
            AddToUndo(cubby);

            NewDrawingToy = cubby.GetToy() as DrawingToy;

            // Only page templates get a placeholder annotation. It can only be added after
            // NewDrawingToy is set.
            if (_settings.DrawingType == DrawingType.PageTemplate)
            {
                var annotationCommand = new AddDrawingAnnotationCommand(Facade, NewDrawingToy, Interfaces.Reports.AnnotationType.placeholder);
                await DoNestedCommand(annotationCommand);
            }

            // The cast assumes the wrapper for a DrawingToy is a DrawingToyViewModel; any other
            // type throws InvalidCastException.
            var drawingItemViewModel = (DrawingToyViewModel)Facade.WaitForToyToBeWrapped(NewDrawingToy);
            drawingItemViewModel.DrawingType = _settings.DrawingType;
            // Figures use the figure width and height, and all other types use the page width and
            // height. Page name and orientation come from the same page layout settings for every
            // type.
            drawingItemViewModel.UpdatePageSizeAndOrientation(OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageName,
                                                              OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageOrientation,
                                                              _settings.DrawingType == DrawingType.Figure ? OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureWidth : OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageWidth,
                                                              _settings.DrawingType == DrawingType.Figure ? OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureHeight : OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageHeight,
                                                              true);

            // The quick-drawing flag adds a graphical view right away. It is honoured whatever the
            // drawing type.
            if (_settings.QuickDrawing)
            {
                var addGraphicalViewcmd = new AddDrawingGraphicalViewCommand(Facade, NewDrawingToy);
                await DoNestedCommand(addGraphicalViewcmd);
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// The description is the same menu title the user action shows, derived from the settings.
        /// The setter ignores any value assigned to it.
        /// </summary>
        public override string Description
        {
            get
            {
                return AddDrawingUserAction.GetMenuTitle(_settings);
            }
            set { }
        }

        #region Private State

        private readonly NewDrawingSettings _settings;

        #endregion
    }
}
