/*
 * Clears the shared clipboard bucket as an undoable command. Do records the contents and the
 * FromCut flag, then clears the bucket. Undo puts both back through SetContent. Redo clears again
 * without taking a new snapshot.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ClearClipboardCommand : CommandBase
    {
        private IList<Cubby> _oldClipboardContents;
        private bool _oldFromCutSetting;

        public override string Description { get; set; } = Strings.Clear_Clipboard;

        public ClearClipboardCommand(Interfaces.Data.IFacade facade)
            : base(facade) {}

        public override async Task Do()
        {
            // The snapshot is taken before ClearClipboard so Undo still has the earlier contents
            // and flag to restore.
            _oldClipboardContents = Facade.ClipboardBucket.Contents.MakeCopy();
            _oldFromCutSetting = Facade.ClipboardBucket.FromCut;

            Facade.ClipboardBucket.ClearClipboard();
        }

        public override async Task Undo()
        {
            Facade.ClipboardBucket.SetContent(_oldClipboardContents, _oldFromCutSetting);
        }

        public override async Task Redo()
        {
            Facade.ClipboardBucket.ClearClipboard();
        }
    }
}
