/*
 * A PolyLine subtype mapped to the data-layer MotionFrame whose only change is the default name
 * "Motion Indicator"; both constructors defer entirely to PolyLine.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.MotionFrame))]
    public class MotionFrame : PolyLine
    {
        #region ctor
        internal MotionFrame(IModelManager modelManager)
            : base(modelManager)
        {

        }

        /// <summary>
        /// Loading adds nothing, so all values come from the PolyLine constructor.
        /// </summary>
        internal MotionFrame(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }
        #endregion

        #region properties
        public override string DefaultName => "Motion Indicator";
        #endregion
    }
}
