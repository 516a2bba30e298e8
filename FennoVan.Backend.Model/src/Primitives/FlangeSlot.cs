/*
 * A Slot extended with flange and shaft heights, mapped to the data-layer FlangeSlot and reported
 * as a non-2D FlangeSlot geometry. The setters and the property-changed hook both notify feature
 * dependees when a height changes, while the loading constructor and Convert copy the two heights
 * between model and data item before or after Slot does its own part.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.FlangeSlot))]
    public class FlangeSlot : Slot
    {
        #region ctor

        internal FlangeSlot(IModelManager modelManager) : base(modelManager)
        {
            // Surface display is the default only for newly created slots.
            VisibilityStyle = VisibilityStyle.Surface;
        }

        internal FlangeSlot(IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
            base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Primitives.FlangeSlot slot))
                return;

            _flangeHeight = slot.FlangeHeight;
            _shaftHeight = slot.ShaftHeight;
        }

        #endregion

        public override string DefaultName => "Flange Slot";
        public override GeometryType GeometryType => GeometryType.FlangeSlot;
        public override bool Is2DFeature => false;

        #region Independent Properties

        private double _flangeHeight = 30;
        public double FlangeHeight { get => _flangeHeight; set => SetAndNotifyFeatureDependees(ref _flangeHeight, value); }

        private double _shaftHeight = 20;
        /// <summary>
        /// The extra argument value &gt; 0 is passed only for ShaftHeight; for example, 20 passes
        /// true and 0 passes false.
        /// </summary>
        public double ShaftHeight { get => _shaftHeight; set => SetAndNotifyFeatureDependees(ref _shaftHeight, value, value > 0); }

        #endregion

        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) =>
            primitiveVisitor.Visit(this);

        #region Convert

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Primitives.FlangeSlot slot)
            {
                slot.FlangeHeight = FlangeHeight;
                slot.ShaftHeight = ShaftHeight;
            }

            // Base conversion runs after the heights are written, so the same data item carries
            // both slot and flange values.
            base.Convert(converter, item);
        }

        #endregion

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // Stores the height directly and notifies dependees, matching the setter without
                // calling Set; a non-double newValue makes the unboxing throw.
                case nameof(FlangeHeight):
                    _flangeHeight = (double)newValue;
                    NotifyFeatureDependees();
                    break;
                case nameof(ShaftHeight):
                    _shaftHeight = (double)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
