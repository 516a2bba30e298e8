/*
 * A command that sets the display mode of one graphics pane view model and cannot be undone.
 */
using System.Threading.Tasks;
using GARSALIA.Graphics;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Sets the display mode of a graphics pane
    /// </summary>
    public class SetDisplayModeCommand : CommandBase
    {
        private readonly IGraphicsPaneViewModel _graphicsPaneVm;

        public DisplayMode NewMode { get; private set; }

        public SetDisplayModeCommand(IFacade facade, DisplayMode newState, IGraphicsPaneViewModel graphicsPaneVm) : base(facade)
        {
            NewMode = newState;
            _graphicsPaneVm = graphicsPaneVm;
        }

        /// <summary>
        /// Because the command is not undoable, the previous mode is not stored anywhere.
        /// </summary>
        protected override bool Undoable => false;

        public override string Description { get => Strings.Set_Display_Mode; set { } }

#pragma warning disable 1998
        public override async Task Do()
        {
            _graphicsPaneVm.DisplayMode = NewMode;
        }
#pragma warning restore 1998
    }
}
