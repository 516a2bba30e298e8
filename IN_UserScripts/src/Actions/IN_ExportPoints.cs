using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Script action exporting point items to a file through ExportPointsCommand.
    /// </summary>
    [ExposeToScripting(null, Description = "Export Points.")]
    public class IN_ExportPoints : IN_UserScripts.Actions.Base.ScriptingCommandWithFacade<UI.BusinessLogic.Commands.ExportPointsCommand>
    {


        /// <summary>
        /// Filename for export.
        /// </summary>
        [Input("Filename for export.")]
        public string FileName { get; set; }

        /// <summary>
        /// Points for Export.
        /// </summary>
        [Input("Points for Export.")]
        public System.Collections.Generic.List<IN_UserScripts.Data.Base.IN_Data> Points { get; set; }



        /// <summary>
        /// Set this from the internal command.
        /// </summary>
        /// <param name="cmd">The internal command to get data from.</param>
        protected override void OnSetThisFromCommand(UI.BusinessLogic.Commands.ExportPointsCommand cmd)
        {
            if (cmd == null) return;
            // A null toy list on the command leaves Points null rather than empty.
            Points = cmd.Toys?.Select(c => ((GARSALIA.Data.Framework.Toy)c).Wrap()).ToList();
            FileName = cmd.FilePath;
        }

        /// <summary>
        /// Get a new internal command from this object.
        /// </summary>
        /// <returns>The internal command to pass along.</returns>
        protected override UI.BusinessLogic.Commands.ExportPointsCommand OnGetCommandFromThis()
        {
            // Every item must expose a toy through IExposeToy or the cast throws; a null Points
            // list passes null on.
            var thingsToExport = Points?.Select(p => ((UI.Interfaces.Data.IExposeToy)p.Object).GetToy())?.ToList();
            return new UI.BusinessLogic.Commands.ExportPointsCommand(
                this.Facade, 
                thingsToExport, 
                this.FileName);
        }
    }
}
