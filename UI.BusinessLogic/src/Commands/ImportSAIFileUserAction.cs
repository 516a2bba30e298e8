/*
 * Menu action that merges .sai project files. For each path it runs an ImportSAIFileCommand inside
 * Task.Run, using the stored _parentToy field, and hands the command's Result to
 * OpenFileUserActionBase.Finish with false. It awaits each file before starting the next.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using FileInfo = UI.Settings.FileInfo;

namespace UI.BusinessLogic.Commands
{
    public class ImportSAIFileUserAction : ImportUserActionBase
    {
        public ImportSAIFileUserAction(IFacade facade, IEnumerable<string> filePaths, Toy parentToy)
            : base(facade, filePaths, parentToy)
        {
        }

        public ImportSAIFileUserAction(IFacade facade)
            : base(facade, null, null)
        {
        }

        /// <summary>
        /// Dialog filter in label|pattern pairs: all files first, then .sai files.
        /// </summary>
        protected override string FilterString => Strings.All_Files + " (*.*)|*.*|" + @"sai (*.sai)|*.sai";

        protected override async Task ImportFiles(IEnumerable<string> filePaths, Toy parentToy)
        {
            
            foreach (var file in filePaths)
            {
                await Task.Run(async ()=>
                {
                    var cmd = new ImportSAIFileCommand(Facade, file, _parentToy);
                    await cmd.Run();
                    // Finish receives the load result even when the merge produced no toy.
                    await OpenFileUserActionBase.Finish(cmd.Result, file, false);
                });
            }
        }

        public override string MenuTitle => Strings.Import;

        public override string IconResource => @"ImportFileIcon";

        public override int Priority => 910;
    }
}
