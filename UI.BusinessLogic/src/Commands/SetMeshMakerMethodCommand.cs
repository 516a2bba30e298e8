/*
 * Switches a mesh maker's desired mesh method by swapping it with the value held in the command,
 * so the same step serves as both Do and Undo. After each swap the toy's settings bindable is
 * reset and the change is posted to the toy.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetMeshMakerMethodCommand : CommandBase
    {
        private readonly MeshMaker _meshMaker;
        private MeshMakerSettings.MeshMethod _method;

        public SetMeshMakerMethodCommand(IFacade facade, MeshMaker meshMaker, MeshMakerSettings.MeshMethod newMethod) : base(facade)
        {
            _meshMaker = meshMaker;
            _method = newMethod;
        }

        public override async Task Do()
        {
            UpdateMeshMethod();
        }

        public override async Task Undo()
        {
            UpdateMeshMethod();
        }

        /// <summary>
        /// Example: the settings hold A and the command holds B; Do sets B and keeps A, then Undo
        /// sets A and keeps B again.
        /// </summary>
        private void UpdateMeshMethod()
        {
            var tempMethod = _method;
            _method = _meshMaker.Settings.DesiredMeshMethod;
            _meshMaker.Settings.DesiredMeshMethod = tempMethod;
            ((MeshMakerToyViewModel)Facade.WaitForToyToBeWrapped(_meshMaker)).ResetSettingsBindable();
            PostChangesToToy(_meshMaker, true, true);
        }

        public override string Description
        {
            get => Strings.Set_Mesh_Method;
            set { }
        }
    }
}
