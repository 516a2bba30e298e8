/*
 * Base for commands that load a drawing template from disk through a dialog, create a drawing from
 * it with a command, and then open that new drawing in the editor. Derived classes supply only the
 * dialog filter and the default extension. A null template from the dialog ends the command with
 * no changes.
 */
using System;
using System.Threading.Tasks;
using UI.Interfaces.Reports;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Injection;


namespace UI.BusinessLogic.Commands
{
    public abstract class LoadDrawingUserAction : SubscribingUserAction 
    {
        protected abstract string FileType { get; }
        protected abstract string DefaultExtension { get; }
        protected override async Task OnExecute()
        {
            var pageTemplate = LayoutTemplateSerializer.LoadTemplateUsingDialog(Facade, FileType, DefaultExtension);

            if (pageTemplate != null)
            {
                var templateCmd = new LoadLayoutTemplateCommand(Facade, pageTemplate.DrawingVm, pageTemplate.DrawingItems, Building.PurifyName(pageTemplate.Name));
                // The editor is opened only after the command has run, because it needs the
                // command's NewDrawingToy.
                await templateCmd.Run();
                Injector.GetInstance<IDrawingManager>().ShowEditor(templateCmd.NewDrawingToy);
            }
        }
    }
}
