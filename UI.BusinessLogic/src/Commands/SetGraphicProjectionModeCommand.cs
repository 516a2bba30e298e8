/*
 * Sets the projection mode of a graphics pane view model; the command is marked not undoable and
 * defines only Do.
 */
using System.Threading.Tasks;
using GARSALIA.Graphics;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;

namespace UI.BusinessLogic.Commands
{
    public class SetGraphicProjectionModeCommand : CommandBase
    {
        public Projection NewMode => _newProjection;

        public SetGraphicProjectionModeCommand(IFacade facade, Projection projectionMode, IGraphicsPaneViewModel paneVm)
            : base(facade)
        {
            _newProjection = projectionMode;
            _paneVm = paneVm;
        }

        protected override bool Undoable => false;


        public override async Task Do()
        {
            _paneVm.ProjectionMode = _newProjection;
        }

        /// <summary>
        /// A plain auto-property that the constructor never sets, so it stays null unless a caller
        /// assigns it.
        /// </summary>
        public override string Description { get; set; }

        private readonly Projection _newProjection;
        private readonly IGraphicsPaneViewModel _paneVm;
    }
}
