/*
 * Deletes the holders of every geometry construction under the building root whose actual physical
 * toy is missing or not valid. The deletion runs as one nested DeleteCommand. The command is
 * undoable only when that delete was created, and Undo and Redo forward to it.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Data.Data;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RemoveUnMeasuredFeaturesCommand : CommandBase
    {
        private DeleteCommand delCmd;

        public override string Description { get; set; } = Strings.Remove_All_Unmeasured_Features;

        public RemoveUnMeasuredFeaturesCommand(IFacade facade) : base(facade)
        {
        }
        #region Command Interface
        public override async Task Do()
        {
            var b = this.Facade?.Building;

            if (b == null)
                return;

            // A construction counts as unmeasured when GetActualPhysicalToy returns null or its
            // Valid is not true. The holder from GetFirstHolderOfMe is deleted, not the
            // construction itself.
            var parentsOfToBeDeletedFeatures = b.Root.GetSpecificDescendentToys<GeometryConstruction>().ToList()
                                                .Where(geometryConstruction => geometryConstruction.GetActualPhysicalToy()?.Valid != true).ToList()
                                                .Select(unmeas => unmeas.GetFirstHolderOfMe()).ToList();

            // If there is no building or no unmeasured feature, delCmd stays null, which makes the
            // command not undoable.
            if (!parentsOfToBeDeletedFeatures.Any())
                return;

            delCmd = new DeleteCommand(Facade, parentsOfToBeDeletedFeatures, DeletionMode.Default);
            await DoNestedCommand(delCmd);
            RequestDirtSweep();
        }
        protected override bool Undoable => this.delCmd != null;
        public override async Task Undo()
        {
            if (delCmd != null)
            {
                await delCmd.Undo();
            }
        }
        public override async Task Redo()
        {
            if (delCmd != null)
            {
                await delCmd.Redo();
            }
        }
        #endregion
    }
}
