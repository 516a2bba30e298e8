/*
 * A condition-based command whose only additions are its display name and a non-leaf flag. Because
 * it is not a leaf, Drop accepts commands placed Inside it.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Framework;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Programs.Loops;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Loops
{
    [TypeMapping(typeof(Core.Data.Programs.Loops.WhileLoop))]
    public class WhileLoop : ConditionCommand
    {
        #region Constructors
        internal WhileLoop(IModelManager modelManager) : base(modelManager)
        {
        }

        internal WhileLoop(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
        }
        #endregion

        #region Properties

        public override string DefaultName => @"While Loop";

        /// <summary>
        /// Without this override the loop would inherit the leaf behaviour of Command and refuse
        /// Inside drops.
        /// </summary>
        public override bool IsLeaf => false;
        #endregion
    }
}
