/*
 * Exports each selected mesh toy to an STL file the user chooses. The user action runs only when
 * every context toy is a mesh. It opens one save dialog per mesh, suggests the mesh's name, and
 * runs a separate ExportMeshCommand for each confirmed path. The command passes the settings'
 * current length units to the building's export and turns a false result into a command failure.
 * It is not undoable.
 */
using GARSALIA.Data.Metrology;
using System;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using GARSALIA.Data.Framework;
using UI.Injection.Services.Interfaces;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ExportMeshUserAction : UserAction
    {
        protected override async Task OnExecute()
        {
            // Re-checks the mesh-only rule, so nothing opens if any selected toy is not a mesh.
            if (false == OnCanExecute()) return;

            foreach (var meshToy in ContextToys.OfType<MeshToy>())
            {
                await ExportMesh(Facade, meshToy);
            }
        }

        private static async Task ExportMesh(IFacade facade, MeshToy meshToy)
        {
            var service = Injector.GetInstance<ISaveFileService>();
            service.DefaultExt = "STL";
            service.Filter = "STL (*.STL)|*.STL";
            service.FileName = $"{meshToy.Name}.STL";
            service.OverwritePrompt = true;
            // Cancelling one dialog skips only that mesh; the loop moves on to the next.
            if (service.ShowDialog() ?? false)
            {
                string filePath = service.FileName;
                var executor = new ExportMeshCommand(facade, meshToy, filePath);
                await executor.Run();
            }
        }

        protected override bool OnCanExecute()
        {
            // All returns true for an empty selection, so the action is enabled then, and
            // executing does nothing.
            return ContextToys.All(t => t is MeshToy);
        }

        public override string MenuTitle => Strings.Export_to_STL_MenuItem;
        public override string IconResource => "MeshIcon";
    }

    public class ExportMeshCommand : CommandBase
    {
        public ExportMeshCommand(IFacade facade, MeshToy meshToy, string filePath) : base(facade)
        {
            MeshToy = meshToy;
            FilePath = filePath;
        }

        MeshToy MeshToy { get; }
        string FilePath { get; }

        public async override Task Do()
        {
            // A null mesh makes the command a no-op instead of a failure.
            if (MeshToy == null) return;
            var meshToy = MeshToy;
            if (false == Building.ExportMesh(meshToy, Facade.Settings.UnitsProfile.LengthUnits, FilePath))
            {
                throw new CommandFailureException(Strings.Could_not_export_mesh_);
            }
        }

        protected override bool Undoable => false;

        public override string Description
        {
            get => Strings.Export_to_STL_MenuItem;
            set { }
        }

        public override string IconResource => "MeshIcon";
    }
}
