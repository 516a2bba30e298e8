using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// The MultiPropertyPanelCommand. It updates the associated SimpleDataEditorVm after each command.
    /// </summary>
    public class MultiPropertyPanelCommand : MultiCommand
    {
        //The property panel vm this command applies to.
        private readonly IMultiPanel _panel;

        /// <summary>
        /// Constructor that takes commands and a property panel vm.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="cmds">commands to execute</param>
        /// <param name="panel">IMultiPanel to assign commands to</param>
        /// <param name="description">description</param>
        public MultiPropertyPanelCommand(IFacade facade, System.Collections.Generic.IEnumerable<ICommandBase> cmds, IMultiPanel panel, string description = null) : base(facade, cmds,
            description)
        {
            _panel = panel;
            // The sequence is enumerated again here after the base constructor has run, so it must
            // give the same items each time.
            if (cmds.Any(c => c.Runner != null))
            {
                var desiredRunner = cmds.First().Runner;
                if (cmds.Any(c => c.Runner != desiredRunner))
                    throw new System.InvalidOperationException("Commands need to all share the same command runner!");
                this.Runner = desiredRunner;
            }
        }

        /// <inheritdoc />
        public override async Task Do()
        {
            await base.Do();
            //refresh the IMultiPanel after the Do command as we don't want to spam updates as the commands are happening.
            RequestDirtSweep();
            await _panel.EnableMultiEditRefreshes();
        }

        /// <inheritdoc />
        public override async Task Undo()
        {
            // Refreshes are held back while members undo, then turned back on with a single
            // refresh at the end.
            _panel.SuppressMultiEditRefreshes();
            await base.Undo();
            //refresh the IMultiPanel after the Do command as we don't want to spam updates as the commands are happening.
            RequestDirtSweep();

            await _panel.EnableMultiEditRefreshes();
        }

        /// <inheritdoc />
        public override async Task Redo()
        {
            // Same order as Undo: suppress first, replay the members, then enable refreshes once.
            _panel.SuppressMultiEditRefreshes();
            await base.Redo();
            //refresh the IMultiPanel after the Do command as we don't want to spam updates as the commands are happening.
            RequestDirtSweep();

            await _panel.EnableMultiEditRefreshes();
        }
    }
}
