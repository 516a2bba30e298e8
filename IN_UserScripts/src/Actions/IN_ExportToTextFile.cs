using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Script action exporting criteria items to a text file through the CSV export command.
    /// </summary>
    [ExposeToScripting(null, Description = "Export Criteria To Text File.")]
    public class IN_ExportToTextFile : IN_UserScripts.Actions.Base.ScriptingCommandWithFacade<UI.BusinessLogic.Commands.ExportCriteriaToCsvFileCommand>
    {


        /// <summary>
        /// Filename for export.
        /// </summary>
        [Input("Filename for export.")]
        public string FileName { get; set; }

        /// <summary>
        /// Items for Export.
        /// </summary>
        [Input("Items for Export.")]
        public System.Collections.Generic.List<IN_UserScripts.Data.Base.IN_Data> ItemsToExport { get; set; }



        /// <summary>
        /// Set this from the internal command.
        /// </summary>
        /// <param name="cmd">The internal command to get data from.</param>
        protected override void OnSetThisFromCommand(UI.BusinessLogic.Commands.ExportCriteriaToCsvFileCommand cmd)
        {
            if (cmd == null) return;
            ItemsToExport = cmd.Toys?.Select(c => ((GARSALIA.Data.Framework.Toy)c).Wrap()).ToList();
            FileName = cmd.FilePath;
        }

        /// <summary>
        /// Get a new internal command from this object.
        /// </summary>
        /// <returns>The internal command to pass along.</returns>
        protected override UI.BusinessLogic.Commands.ExportCriteriaToCsvFileCommand OnGetCommandFromThis()
        {
            // Every item must expose a toy through IExposeToy or the cast throws; a null list
            // passes null on.
            var thingsToExport = ItemsToExport?.Select(p => ((UI.Interfaces.Data.IExposeToy)p.Object).GetToy())?.ToList();
            // Only the file name of the open document's display path is passed, without its
            // folder.
            return new UI.BusinessLogic.Commands.ExportCriteriaToCsvFileCommand(this.Facade,
                Path.GetFileName(this.Facade.FilePathForDisplay),
                FileName,
                thingsToExport);
        }
    }
}
