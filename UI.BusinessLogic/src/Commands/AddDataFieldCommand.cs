/*
 * Adds a custom report field to the data-fields toy, creating that toy under the root when none
 * exists. Do reuses the first DataFieldsToy among the root's descendants, otherwise builds one and
 * registers its cubby for undo. The field is then added through that toy's view model. Undo runs
 * base undo first and then removes the field from the view model.
 */
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddDataFieldCommand : CommandWithToyResult<DataFieldsToy>
    {
        private readonly IRtbCustomField _fieldToAdd;
        private DataFieldsToy _fieldsToy;

        public override string Description { get => Strings.AddDataField; set { } }

        public AddDataFieldCommand(IFacade facade, IRtbCustomField newField, bool canUndo = true) : base(facade)
        {
            _fieldToAdd = newField;
            // Feeds the get-only Undoable override, fixing undo support at construction.
            Undoable = canUndo;
        }

        public override async Task Do()
        {
            var toys = Facade.Building.Root.GetSpecificDescendentToys<DataFieldsToy>();
            
            // Only the first one found is used when several exist.
            var fieldData = toys.FirstOrDefault();

            if (fieldData == null)
            {
                _fieldsToy = new DataFieldsToy();
                var cubby = Facade.Building.AddToy(Facade.Building.Root, Strings.DataFields, _fieldsToy);
                AddToUndo(cubby);
            }
            else
            {
                _fieldsToy = fieldData;
            }

            var tvm = Facade.WaitForToyToBeWrapped(_fieldsToy) as DataFieldsToyViewModel;
            // If the wrapper is not a DataFieldsToyViewModel, the field is silently not added.
            tvm?.AddCustomField(_fieldToAdd);

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            await base.Undo();

            // Looks up the existing view model rather than waiting for wrapping, using the toy
            // remembered from Do.
            var tvm = Facade.ViewModelForToy(_fieldsToy) as DataFieldsToyViewModel;
            tvm?.CustomFields?.Remove(_fieldToAdd);
            Facade.RequestRefresh(tvm?.DataFields);
        }

        protected override bool Undoable { get; }
    }
}
