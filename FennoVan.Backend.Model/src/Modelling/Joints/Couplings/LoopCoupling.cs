/*
 * Coupling with no state beyond Coupling: both constructors forward to the base, so only the
 * coupled-joint reference is loaded, saved and updated, and only the default name differs.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Modelling.Joints.Couplings
{
    [TypeMappingAttribute(typeof (Core.Data.Modelling.Joints.Couplings.LoopCoupling))]
    public class LoopCoupling : Coupling
    {
        internal LoopCoupling(IModelManager modelManager) : base(modelManager)
        {
        }

        internal LoopCoupling(
            IModelManager modelManager,
            IConverter converter, 
            object item, 
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => @"Loop Coupling";
    }
}
