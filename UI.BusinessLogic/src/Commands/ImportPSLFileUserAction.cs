/*
 * Menu action that imports PSL files. For each selected path it runs a new ImportPSLFileCommand
 * inside Task.Run and awaits it before starting the next, so files are imported one at a time;
 * parentToy is not used.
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
    public class ImportPSLFileUserAction : ImportUserActionBase
    {
        public ImportPSLFileUserAction(IFacade facade, IEnumerable<string> filePaths, Toy parentToy)
            : base(facade, filePaths, parentToy)
        {
        }

        public ImportPSLFileUserAction(IFacade facade)
            : base(facade, null, null)
        {
        }

        /// <summary>
        /// Dialog filter in label|pattern pairs: all files first, then .psl files.
        /// </summary>
        protected override string FilterString => Strings.All_Files + " (*.*)|*.*|" + @"PSL (*.psl)|*.psl";

        protected override async Task ImportFiles(IEnumerable<string> filePaths, Toy parentToy)
        {
            foreach (var file in filePaths)
            {

                await Task.Run(async () =>
                {
                    // Only FilePath is set, so every file is read with the command's default Inch
                    // units.
                    var cmd = new ImportPSLFileCommand(Facade)
                    {
                        FilePath = file,
                    };

                    await cmd.Run();
                });
            }
        }

        public override string MenuTitle => Strings.Import;

        public override string IconResource => @"ImportFileIcon";

        public override int Priority => 910;
    }
}
