/*
 * Resets the working frame to the world frame when the current working frame toy is among the toys
 * being deleted. Do finds the first world frame toy below the building root and shows a
 * five-second warning toast naming it. It then runs a nested SetWorkingFrameCommand with sweeps
 * blocked. Undo undoes that nested command when one was made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Logging;
using UI.Interfaces;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands
{
    public class WorkingFrameWasDeletedCommand : CommandBase
    {
        /// <summary>
        /// Null until Do reaches the nested command, so an Undo after an early return does nothing.
        /// </summary>
        SetWorkingFrameCommand _setWorkingFrameCmd = null;

        public IEnumerable<Toy> ToysToDelete { get; set; }

        public override string Description { get; set; } = Strings.Set_Working_Frame;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(WorkingFrameWasDeletedCommand));

        public WorkingFrameWasDeletedCommand(IFacade facade, IEnumerable<Toy> toysToDelete) : base(facade)
        {
            ToysToDelete = toysToDelete;
        }

        public override async Task Do()
        {
            //If the working frame is not being deleted, then do nothing
            if (ToysToDelete == null || !ToysToDelete.Contains(Facade.Building.Converter.WorkingFrameToy))
            {
                return;
            }

            //Otherwise, reset the Target Working Frame to the World Frame
            WorldFrameToy worldFrame = Facade.Building.Root.GetSpecificDescendentToys<WorldFrameToy>().FirstOrDefault();

            // Without a world frame, the error is logged and the working frame is left unchanged.
            if (worldFrame == null)
            {
                logger.Error("Tried to reset working frame to default, but couldn't find the world frame!");
                return;
            }

            // The message is formatted with the world frame's name, telling the user which frame
            // takes over.
            string toastMessage = string.Format(Strings.ActiveFrameDeleted, worldFrame.Name);
            var toastPayload = new ShowToastPayload(Strings.Invalid_Active_Frame, toastMessage, ToastSeverity.Warning)
            {
                ToastDuration = TimeSpan.FromSeconds(5)
            };
            GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toastPayload);

            _setWorkingFrameCmd = new SetWorkingFrameCommand(Facade, worldFrame)
            {
                BlockSweeps = true
            };

            await DoNestedCommand(_setWorkingFrameCmd);
        }

        public override async Task Undo()
        {
            if (_setWorkingFrameCmd != null)
            {
                await _setWorkingFrameCmd.Undo();
            }
        }
    }
}
