using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Logging;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public abstract class PromptStepBase: GarsaliaLightVmBase, IPromptStep
    {
        protected IFacade Facade;

        /// <summary>
        /// Just passes the command along to the UndoProxy, if one is set. You can override this if you want your class derived from PromptStepBase to
        /// handle the events
        /// </summary>
        /// <param name="cmd">The command to undo</param>
        /// <returns></returns>
        protected async Task UndoCommand(ICommandBase cmd)
        {
            if (UndoProxy != null)
                await UndoProxy(cmd);
        }
        
        public Func<ICommandBase, Task> UndoProxy { get; set; }


        public void Undo()
        {
            OnUndo();
        }
        protected virtual void OnUndo()
        {
            // nop
        }

        protected Func<IEnumerable<IPromptStep>, Task> StepComplete = steps => new Task(() =>
        {
            // nop
        });
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PromptStepBase");
        
        protected PromptStepBase()
        {
        }

        /// <summary>
        /// This is the abstratcted method that all steps must implement
        /// it is called when "duplicating" a prompt step
        /// </summary>
        /// <returns></returns>
        protected abstract IPromptStep OnMakeCopy();

        /// <summary>
        /// This is the externally accessible version that will also mark the step as a copy, so step given to Begin are aware that they are a copy
        /// </summary>
        /// <returns></returns>
        public virtual IPromptStep MakeCopy()
        {
            // Every step produced here is marked as a copy before the caller gets it.
            var step = OnMakeCopy();

            ((PromptStepBase)step).IsCopy = true;

            return step;
        }

        public IPromptStep Duplicate()
        {
            var result = MakeCopy();
            ((PromptStepBase)result).IsCopy = IsCopy;
            return result;
        }

        public bool IsCopy { get; set; }

        public virtual async Task Begin(IFacade facade, Func<IEnumerable<IPromptStep>, Task> stepComplete)
        {
            logger.Debug($"Beginning step {this}");

            // Guards the completion callback so that it passes through only once,
            // even if the step is completed more than once.
            bool complete = false;
            // Replaces the field, so the once-only guard applies to any later call from the
            // derived step as well.
            StepComplete = async (s) =>
            {
                if (complete)
                {
                    return;
                }

                // Set before awaiting the callback, so a second completion arriving during that
                // await is already blocked.
                complete = true;
                await stepComplete(s);
            };

            this.Facade = facade;

            await OnBegin();

            // Runs after OnBegin so that graphics reflect whatever the step changed.
            this.Facade.RequestGraphicsUpdateForAllObjects();

            // Completes with no follow-up steps. If OnBegin already completed, the guard ignores
            // this call.
            await StepComplete(null);
        }

        protected virtual async Task OnBegin() { }
        public virtual void Cleanup()
        {
            OnCleanup();
        }
        protected virtual void OnCleanup()
        {
            // nop
        }

        //implementes the IPromptStep interface of the same name
        public virtual async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            //returning null means the step does not support confirming with no selection
            return null;
        }
    }
}
