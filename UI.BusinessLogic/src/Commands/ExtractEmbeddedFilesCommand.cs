/*
 * A user action asks where to save the one embedded file toy in the context, then runs a command
 * that writes the file to that path and opens the containing folder in Explorer. The action checks
 * the context before showing the dialog, and the command receives the toy and the chosen path from
 * the action.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using UI.Injection.Services.Interfaces;
using System.Linq;
using System.Diagnostics;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ExtractEmbeddedFilesUserAction : UserAction
    {
        public ExtractEmbeddedFilesUserAction(IFacade facade) : base(facade)
        {
        }

        public override string MenuTitle => Strings.Extract_Embedded_Files;
        public override string IconResource => "ExtractFileIcon";

        protected override async Task OnExecute()
        {
            // Only the first context toy is used; OnCanExecute limits the context to exactly one
            // embedded file.
            if (!(ContextToys.FirstOrDefault() is EmbeddedFileToy combFEA))
            {
                return;
            }

            var sfd = Injector.GetInstance<ISaveFileService>();
            sfd.OverwritePrompt = true;
            // The dialog suggests the file name stored with the embedded file.
            sfd.FileName = combFEA.FileName;
            // A null dialog result is treated as a cancel, so no command runs.
            if (sfd.ShowDialog() ?? false)
            {
                var command = new ExtractEmbeddedFilesCommand(Facade, combFEA, sfd.FileName);
                await command.Run();
            }
        }

        protected override bool OnCanExecute()
        {
            var tmpToys = ContextToys;
            // A context with two or more toys is refused even when all of them are embedded files.
            return tmpToys.Count == 1 &&
                   tmpToys.FirstOrDefault() is EmbeddedFileToy;
        }
    }

    public class ExtractEmbeddedFilesCommand : CommandBase
    {
        private string _savedFilePath;
        
        public ExtractEmbeddedFilesCommand(IFacade facade, EmbeddedFileToy embeddedFileToy, string savedFilePath) :
            base(facade)
        {
            _savedFilePath = savedFilePath;
            Toy = embeddedFileToy;
        }

        public override string Description
        {
            get { return Strings.Extract_Embedded_Files; }
            set { }
        }

        public override string IconResource => "ExtractFileIcon";

        private EmbeddedFileToy Toy { get; }
        protected override bool Undoable => false;

        public async override Task Do()
        {
            // A null toy makes the command return without writing anything or opening Explorer.
            if (Toy == null) return;
            var combFEA = Toy;

            // Extraction comes before Explorer starts, so if writing the file throws, no folder
            // window is opened.
            combFEA.ExtractFile(_savedFilePath);
            string directory = Path.GetDirectoryName(_savedFilePath);
            // Explorer opens the containing folder so the user can find the extracted file; the
            // quotes keep paths with spaces in one argument.
            Process.Start("explorer.exe", "\"" + directory + "\"");
        }
    }
    
}
