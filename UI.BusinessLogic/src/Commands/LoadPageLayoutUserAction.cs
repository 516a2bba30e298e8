/*
 * Menu command that loads a page template. It gives the shared loading logic an .inp filter with
 * an all-files fallback and *.inp as the default extension.
 */
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class LoadPageLayoutUserAction : LoadDrawingUserAction
    {
        public override string MenuTitle => Strings.LoadFromDisk;
        public override string IconResource => "LoadPageTemplateIcon";
        public override string Tooltip => Strings.LoadPageTemplateTooltip;
        protected override string FileType => Strings.Page_Template + "(*.inp)|*.inp|" + Strings.All_Files + "(*.*)|*.*";
        protected override string DefaultExtension => "*.inp";
    }
}
