/*
 * Joint motion whose target is not stored but read from the machine's home position, so it follows
 * that position; both constructors only defer to JointMotion.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Programs.Motions
{
    [TypeMapping(typeof (FennoVan.Core.Data.Programs.Motions.HomeMotion))]
    public class HomeMotion : JointMotion
    {
        internal HomeMotion(IModelManager modelManager) : base(modelManager) {}

        internal HomeMotion(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId) {}

        public override string DefaultName
        {
            get { return "Home Motion"; }
        }

        public override JointSet JointTarget
        {
            get
            {
                // Yields null when Machine is null; values assigned through the setter are
                // discarded.
                return Machine?.HomePosition;
            }
            set { 
            }
        }
    }
}
