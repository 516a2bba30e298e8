/*
 * Menu command that loads a title page template. It gives the shared loading logic an .int filter
 * with an all-files fallback and *.int as the default extension.
 */
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class LoadTitlePageUserAction : LoadDrawingUserAction
    {
        public override string MenuTitle => Strings.LoadTitlePageTemplate;
        public override string IconResource => "LoadTitlePageIcon";
        public override string Tooltip => Strings.LoadTitlePageTooltip;
        protected override string FileType => Strings.Title_Page + "(*.int)|*.int|" + Strings.All_Files + "(*.*)|*.*";
        protected override string DefaultExtension => "*.int";
    }
}
