/*
 * Condition command that, when created fresh, builds its own two branches as IfElseBodyCommand
 * children: first the if body, then the else body flagged with IsElseBody. The data constructor
 * adds no bodies of its own.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Framework;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Statements
{
    [TypeMapping(typeof(Core.Data.Programs.Statements.IfCommand))]
    public class IfCommand : ConditionCommand
    {
        internal IfCommand(IModelManager modelManager)
            : base(modelManager)
        {
            var ifBody = ModelManager.Create<IfElseBodyCommand>();
            ifBody.Name = "If Body";

            // Only this second body gets IsElseBody set; the first keeps the default false.
            var elseBody = ModelManager.Create<IfElseBodyCommand>();
            elseBody.Name = "Else Body";
            elseBody.IsElseBody = true;

            // Added in this order, so the if body is the first child and the else body the second.
            Children.Add(ifBody);
            Children.Add(elseBody);
        }

        internal IfCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        #region Overrides of Item

        public override string DefaultName => "If";

        public override bool IsLeaf => false;

        #endregion
    }
}
