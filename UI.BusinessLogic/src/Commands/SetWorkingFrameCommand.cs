/*
 * Makes NewWorkingFrameToy the working frame through Facade.WorkingFrameManager after demanding a
 * dirt sweep, and refuses invalid frames. Do remembers the current
 * Building.Converter.WorkingFrameToy so that Undo can switch back through the same path.
 */
using GARSALIA.Data.Metrology;
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetWorkingFrameCommand : CommandBase
    {
        private FrameToy _oldFrameToy;
        public FrameToy NewWorkingFrameToy { get; }

        public SetWorkingFrameCommand(IFacade facade,
            FrameToy newFrameNewWorkingFrameToy) : base(facade)
        {
            NewWorkingFrameToy = newFrameNewWorkingFrameToy;
        }

        private async Task SetWorkingFrame(FrameToy newFrameToy)
        {
            await Facade.DemandDirtSweep();
            // The check runs after the awaited sweep and also on Undo, where an old frame that is
            // no longer Valid throws CommandFailureException.
            if (!newFrameToy.Valid)
            {
                throw new CommandFailureException(Strings.InvalidFramesCannotBeActivated);
            }

            await Facade.WorkingFrameManager.SetWorkingFrame(newFrameToy);
        }
        /// <summary>
        /// Re-selecting the frame that is already active leaves nothing to undo.
        /// </summary>
        protected override bool Undoable => _oldFrameToy != null && _oldFrameToy != NewWorkingFrameToy;

        public override async Task Do()
        {
            // A null target returns early and leaves _oldFrameToy null, so Undoable is false.
            if (NewWorkingFrameToy == null) return;

            _oldFrameToy = Building.Converter.WorkingFrameToy;
            await SetWorkingFrame(NewWorkingFrameToy);        
        }

        public override async Task Undo()
        {
            await SetWorkingFrame(_oldFrameToy);
        }

        public override string Description
        {
            get => Strings.Make_Active_Frame;
            set { }
        }
    }
}
