using System.ComponentModel;
using System.IO;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Script action that imports a CAD file and gives back the new CAD item.
    /// </summary>
    [Category("CAD")]
    [ExposeToScripting(null, Description = "Imports a CAD file.")]
    public class IN_ImportCAD : IN_UserScripts.Actions.Base.ScriptingCommandWithFacade<UI.BusinessLogic.Commands.AddCadFileCommand>
    {



        /// <summary>
        /// The absolute file path to import.
        /// </summary>
        [Input("The absolute file path to import.")]
        public string FilePath { get; set; }

        /// <summary>
        /// Autoscale graphics after adding instrument.
        /// </summary>
        [Input("Autoscale graphics after adding instrument.")]
        public bool AutoscaleAfterAdd { get; set; }


        /// <summary>
        /// Handle retrieval of results from the command.
        /// </summary>
        protected override void HarvestResults()
        {
            // Waits for pending changes so the new CAD toy exists before it is read.
            this.WaitForChanges();

            var cadToy = _command.NewCadToy;
            // Result stays null if the import produced no CAD toy.
            Result = cadToy?.Wrap();
        }

        /// <summary>
        /// Resultant CAD object in the tree
        /// </summary>
        [Output("Resultant CAD object in the tree")]
        public IN_UserScripts.Data.Base.IN_Data Result { get; private set; }



        /// <summary>
        /// Set this from the internal command.
        /// </summary>
        /// <param name="cmd">The internal command to get data from.</param>
        protected override void OnSetThisFromCommand(UI.BusinessLogic.Commands.AddCadFileCommand cmd)
        {
            if (cmd == null) return;
            FilePath = cmd.CadFilePath;
            AutoscaleAfterAdd = cmd.AutoscaleAfterAdd;
        }

        /// <summary>
        /// Get a new internal command from this object.
        /// </summary>
        /// <returns>The internal command to pass along.</returns>
        protected override UI.BusinessLogic.Commands.AddCadFileCommand OnGetCommandFromThis()
        {
            return new UI.BusinessLogic.Commands.AddCadFileCommand(this.Facade, this.FilePath, this.AutoscaleAfterAdd, null);
        }

        /// <summary>
        /// Checks the file path before import: it must not be empty, must exist, and the CAD
        /// importer must accept it.
        /// </summary>
        [ScriptableMethod("Is the file supported for CAD import?")]
        public bool IsSupportedCADFile()
        {
            if ((FilePath?.Length ?? 0) == 0)
                return false;

            if (!File.Exists(FilePath))
                return false;

            // With no CAD importer available this gives false rather than throwing.
            if (ProviderStubHub.CADImporter?.FileIsSupported(FilePath) == true)
                return true;

            return false;
        }
    }
}
