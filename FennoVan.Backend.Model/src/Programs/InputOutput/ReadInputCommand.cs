/*
 * Input-output command that adds only its own data-type mapping and the default name "Read Input
 * Cmd" to the base; both constructors pass their arguments straight through.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.InputOutput
{
    [TypeMapping(typeof(Core.Data.Programs.InputOutput.ReadInputCommand))]
    public class ReadInputCommand : InputOutputCommand
    {
        internal ReadInputCommand(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal ReadInputCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        #region Overrides of Item

        public override string DefaultName => "Read Input Cmd";

        #endregion
    }
}
