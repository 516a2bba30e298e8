/*
 * Clipboard cut and copy are undoable commands that replace the facade's clipboard bucket contents
 * with a given list of cubbies, along with a flag saying whether they came from a cut. The shared
 * base class snapshots the previous contents and flag in Do, so that Undo can restore them. Redo
 * reapplies the same list without taking a new snapshot. The two subclasses only supply the cut
 * flag and a localized description.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.Instruments.Interface;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public abstract class CutOrCopyToClipboardCommandBase : CommandBase
    {
        /// <summary>
        /// Filled in by Do and read by Undo, so Undo only restores a meaningful state after Do has
        /// run.
        /// </summary>
        private IList<Cubby> _previousClipboardContents;
        private bool _previousFromCutSetting;
        private readonly List<Cubby> _cubbiesToCutOrCopyToClipboard;

        protected abstract bool IsCut { get; }

        protected CutOrCopyToClipboardCommandBase(IFacade facade, List<Cubby> cubbiesToCutOrCopyToClipboard) : base(facade)
        {
            _cubbiesToCutOrCopyToClipboard = cubbiesToCutOrCopyToClipboard;
        }

        /// <inheritdoc />
        public override async Task Do()
        {
            // The snapshot must be taken before SetContent overwrites the bucket, or Undo would
            // restore the new contents instead of the old.
            _previousClipboardContents = Facade.ClipboardBucket.Contents.MakeCopy();
            _previousFromCutSetting = Facade.ClipboardBucket.FromCut;

            Facade.ClipboardBucket.SetContent(_cubbiesToCutOrCopyToClipboard, IsCut);
        }

        /// <inheritdoc />
        public override async Task Undo()
        {
            Facade.ClipboardBucket.SetContent(_previousClipboardContents, _previousFromCutSetting);
        }

        /// <inheritdoc />
        public override async Task Redo()
        {
            // The snapshot from the first Do is kept, so an Undo after a Redo still returns to the
            // state from before the original Do.
            Facade.ClipboardBucket.SetContent(_cubbiesToCutOrCopyToClipboard, IsCut);
        }
    }

    public class CopyToClipboardCommand : CutOrCopyToClipboardCommandBase
    {
        public override string Description { get; set; } = Strings.Copy;

        public CopyToClipboardCommand(IFacade facade, List<Cubby> cubbiesToCopyToClipboard) : base(facade, cubbiesToCopyToClipboard)
        {
        }

        protected override bool IsCut => false;
    }

    public class CutToClipboardCommand : CutOrCopyToClipboardCommandBase
    {
        protected override bool IsCut => true;
        public override string Description { get; set; } = Strings.Cut;
        public CutToClipboardCommand(IFacade facade, List<Cubby> cubbiesToCutToClipboard) : base(facade, cubbiesToCutToClipboard)
        {
        }
    }
}
