/*
 * Plain linear motion: parameters, conversion and property handling all come from
 * LinearMotionBase, and this type only supplies its default name and visitor dispatch.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Motions
{
    [TypeMapping(typeof (FennoVan.Core.Data.Programs.Motions.LinearMotion))]
    public class LinearMotion : LinearMotionBase, ILinearMotion
    {
        internal LinearMotion(IModelManager modelManager) : base(modelManager) { }

        internal LinearMotion(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId) { }

        public override string DefaultName
        {
            get { return "Linear Motion"; }
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            // Calls the visitor overload for LinearMotion, chosen at compile time from the static
            // type of this.
            visitor.Visit(this);
        }
    }
}
