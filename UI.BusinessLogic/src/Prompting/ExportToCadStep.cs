/*
 * Prompt step that exports a held list of physical toys to a CAD file. When it begins with a
 * non-empty list, it shows a save dialog with the CAD export filter, an overwrite prompt and
 * automatic extension. Only when the dialog returns true does it run ExportToCADFileCommand with
 * the chosen path, the current document's file name, the toys as Toy and the active units profile.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Injection;
using UI.Interfaces.Prompting;
using UI.Injection.Services.Interfaces;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class ExportToCadStep : PromptStepBase
    {
        #region Data Members
        private readonly List<PhysicalToy> _toyHolder;
        #endregion

        public ExportToCadStep(List<PhysicalToy> toyHolder)
        {
            _toyHolder = toyHolder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the same list instance, so later changes to that list reach both
            // steps.
            return new ExportToCadStep(_toyHolder);
        }

        protected override async Task OnBegin()
        {
            // An empty list ends the step at once, without showing a dialog.
            if (_toyHolder.Any())
            {
                string fileName = null;

                var saveFileObject = IoC.GetInstance<ISaveFileService>();
                saveFileObject.AddExtension = true;
                saveFileObject.OverwritePrompt = true;
                saveFileObject.PromptTitle = Strings.ExportToCad;
                saveFileObject.Filter = Commands.ExportToCADFileCommand.GetCADExportFilterStringForFileDialog();

                // ShowDialog returns a nullable bool; false or null leaves fileName null and
                // nothing is exported.
                if (saveFileObject.ShowDialog() == true)
                {
                    fileName = saveFileObject.FileName;
                }

                if (fileName != null)
                {
                    var exportCmd = new Commands.ExportToCADFileCommand(Facade, System.IO.Path.GetFileName(Facade.FilePathForDisplay), fileName,
                        _toyHolder.Cast<Toy>().ToList(), Facade.Settings.UnitsProfile.UnitsProfile);

                    await exportCmd.Run();
                }
            }
        }
    }
}
