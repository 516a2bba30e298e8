/*
 * Concrete BaseRobot with nothing of its own: both constructors pass straight to BaseRobot, so the
 * port, calibrations, loading and conversion all behave as they do there, and only the default
 * name differs.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Machines
{
    [TypeMappingAttribute(typeof (Core.Data.Machines.RobotExtension))]
    public class RobotExtension : BaseRobot
    {
        internal RobotExtension(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal RobotExtension(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => @"Robot Extension";
    }
}
