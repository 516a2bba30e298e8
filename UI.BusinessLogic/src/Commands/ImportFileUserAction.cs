/*
 * Imports text-style files one at a time, letting the user review each file in an import dialog
 * before a command imports it under the first holder of the parent toy. Paths that do not exist
 * are skipped without any report. Files the dialog cannot initialise are collected and reported
 * together in one error box after the loop. The file also provides the binary test that the base
 * class uses to route files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ImportFileUserAction : ImportUserActionBase
    {
        public ImportFileUserAction(IFacade facade, IEnumerable<string> filePaths, Toy parentToy) : base(facade, filePaths, parentToy)
        { }

        /// <summary>
        /// Treats a file as binary if any of its first 1000 bytes is zero. A 50-byte text file is
        /// read in full and returns false, and an empty file returns false without reading
        /// anything.
        /// </summary>
        public static bool IsBinaryFile(string filePath)
        {
            bool ret = false;
            const int CHARS_TO_CHECK = 1000;

            // FileShare.ReadWrite lets the check open files that other processes still hold open
            // for writing.
            using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var charsToCheck = Math.Min(stream.Length, CHARS_TO_CHECK);
                while (stream.Position < charsToCheck)
                    if (stream.ReadByte() == 0)
                    { ret = true; break; }
            }
            return ret;
        }

        protected override string FilterString => Strings.All_Files + " (*.*)|*.*|" +
                                                  "CSV/Text/XYZ (*.csv, *.txt, *.xyz)|*.csv;*.txt;*.xyz";

        protected override async Task ImportFiles(IEnumerable<String> filePaths, Toy parentToy)
        {
            var invalidFiles = new List<string>();
            await Task.Run(async () =>
            {
                foreach (var file in filePaths)
                {
                    if( !File.Exists( file ) )
                        continue;

                    // Need to reinit each loop...
                    IImportFileViewModel importVm = Injector.GetInstance<IImportFileViewModel>();
                    if (importVm.Initialize(file))
                    {
                        await importVm.Show();
                        // A cancelled dialog skips this file without counting it as invalid.
                        if (!importVm.UserCancelled)
                        {
                            // The target comes from the _parentToy field's first holder, not from
                            // the parentToy argument.
                            var importCommand = new ImportFileCommand(Facade, importVm.FilePath, importVm.CurrentFileParseDetails,
                                importVm.CurrentImportTargetOptions, _parentToy.GetFirstHolderOfMe());
                            await importCommand.Run();
                        }

                    }
                    else
                    {
                        invalidFiles.Add(file);
                    }
                }
            });

            if (invalidFiles.Any())
            {
                // A single failure is named in the message; two or more failures use one generic
                // message.
                var message = invalidFiles.Count == 1
                    ? String.Format(Localization.Strings.__0__could_not_be_imported_, invalidFiles[0])
                    : Localization.Strings.Several_files_could_not_be_imported_;

                Injector.GetInstance<IGarsaliaMessageBoxService>().ShowError(Localization.Strings.Import_Failure,
                    Localization.Strings.Invalid_Files_Detected, message);
            }
        }



        public override string MenuTitle => Localization.Strings.Import;
        public override string IconResource => "ImportFileIcon";
        public override int Priority => 910;
    }
}
