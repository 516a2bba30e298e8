/*
 * A condition-based command that adds nothing beyond its constructors and the display name "Wait
 * Cmd". Its condition and leaf behaviour come from its base classes.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Framework;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Programs.Wait;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Wait
{
    [TypeMapping(typeof(Core.Data.Programs.Wait.WaitCommand))]
    public class WaitCommand : ConditionCommand
    {
        internal WaitCommand(IModelManager modelManager) : base(modelManager)
        {
        }

        internal WaitCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
        }
        /// <summary>
        /// The name shown for a new wait command until it is renamed.
        /// </summary>
        public override string DefaultName => "Wait Cmd";
    }
}
