/*
 * A menu action that flips normals display on a graphics pane. It runs a SetDrawDirectionsCommand
 * with the opposite of the pane's current DrawNormals value.
 */
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;
using GARSALIA.GraphicsPanes;

namespace UI.BusinessLogic.Commands
    {
    /// <summary>
    /// Custom user action for showing analysis normals
    /// </summary>
    public class ToggleDrawDirectionUserAction : UserAction, IMenuUserAction
    {
        private readonly IGraphicsPaneViewModel _paneVm;

        /// <summary>
        /// It has the same priority, 230, as the fit-selected action.
        /// </summary>
        public override int Priority { get; } = 230;


        public ToggleDrawDirectionUserAction(IFacade facade, IGraphicsPaneViewModel paneVm):base(facade)
        {
          _paneVm = paneVm;

        }

        protected override async System.Threading.Tasks.Task OnExecute()
        {
           // The new state is read each time the action runs, so repeated runs switch between
           // showing and hiding the normals.
           var tmpCommand = new SetDrawDirectionsCommand(Facade, !_paneVm.DrawNormals, _paneVm);
           await tmpCommand.Run();
        }

        public override string MenuTitle => Strings.ShowDirections;

        public override string InputGestureText => Strings.Shift_N;

    }
}
