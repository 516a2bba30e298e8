/*
 * Undoable command that points a watch window at a new reference frame. Do saves the frame in use
 * before setting the new one, and Undo sets the saved frame back. Both then report a cosmetic
 * change on the watch window and request a dirt sweep.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Changes the reference frame by which all vectors shown in the watch window will be measured from
    /// </summary>
    public class SetWatchWindowReferenceFrameCommand : CommandBase
    {
        private readonly WatchWindowToy _toyToUpdate;
        private readonly FrameToy _frameToSet;
        private FrameToy _previousFrame;

        public SetWatchWindowReferenceFrameCommand(FrameToy frameToSet, WatchWindowToy wwToUpdate, IFacade facade)
            : base(facade)
        {
            _toyToUpdate = wwToUpdate;
            _frameToSet = frameToSet;
        }

        public override async Task Do()
        {
            // Read before the set; Undo depends on this value, so it only holds a meaningful frame
            // after Do has run.
            _previousFrame = _toyToUpdate.GetFrameOfReference();
            _toyToUpdate.SetFrameOfReference(_frameToSet);
            Facade.Building.OnToyCosmeticChange(_toyToUpdate);
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _toyToUpdate.SetFrameOfReference(_previousFrame);
            Facade.Building.OnToyCosmeticChange(_toyToUpdate);
            RequestDirtSweep();
        }

        public override string Description
        {
            get { return Strings.Set_Watch_Window_Reference_Frame; }
            set { }
        }
    }
}
