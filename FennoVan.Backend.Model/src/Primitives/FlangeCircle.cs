/*
 * A Circle extended with flange and shaft heights, mapped to the data-layer FlangeCircle and
 * reported as a non-2D FlangeCircle geometry. Height changes go through the feature-dependee
 * notification path both in the setters and in the property-changed hook, so anything depending on
 * this circle learns of the new value. The loading constructor and Convert move the two heights
 * between model and data item, with Circle handling the rest.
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
    [TypeMapping(typeof(Core.Data.Primitives.FlangeCircle))]
    public class FlangeCircle : Circle
    {
        #region ctor

        internal FlangeCircle(IModelManager modelManager) : base(modelManager)
        {
            // Only new instances default to surface display; loaded ones keep what the base
            // constructor sets.
            VisibilityStyle = VisibilityStyle.Surface;
        }

        internal FlangeCircle(IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
            base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Primitives.FlangeCircle circle))
                return;

            _flangeHeight = circle.FlangeHeight;
            _shaftHeight = circle.ShaftHeight;
        }

        #endregion

        public override string DefaultName => "Flange Circle";
        public override GeometryType GeometryType => GeometryType.FlangeCircle;
        public override bool Is2DFeature => false;

        #region Independent Properties

        private double _flangeHeight = 30;
        public double FlangeHeight { get => _flangeHeight; set => SetAndNotifyFeatureDependees(ref _flangeHeight, value); }

        private double _shaftHeight = 20;
        /// <summary>
        /// Unlike FlangeHeight, the shaft setter passes the extra condition value &gt; 0, so 20
        /// yields true while 0 or -5 yields false.
        /// </summary>
        public double ShaftHeight { get => _shaftHeight; set => SetAndNotifyFeatureDependees(ref _shaftHeight, value, value > 0); }

        #endregion

        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) =>
            primitiveVisitor.Visit(this);

        #region Convert

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Primitives.FlangeCircle circle)
            {
                circle.FlangeHeight = FlangeHeight;
                circle.ShaftHeight = ShaftHeight;
            }

            base.Convert(converter, item);
        }

        #endregion

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // Each case stores the value directly and then calls NotifyFeatureDependees,
                // giving the same effect as the setter while skipping Set; newValue must unbox to
                // double.
                case nameof(FlangeHeight):
                    _flangeHeight = (double)newValue;
                    NotifyFeatureDependees();
                    break;
                case nameof(ShaftHeight):
                    _shaftHeight = (double)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            // Runs after the local fields are updated, so base handling sees the new heights.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
