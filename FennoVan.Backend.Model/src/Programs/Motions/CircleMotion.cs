/*
 * Model-side circle motion that stores a center point and a normal vector on top of the
 * linear-motion-base data. It copies both in from a matching data item on construction and out
 * again in Convert before the base fields. The setters go through Set, while OnPropertyChanged
 * assigns the fields straight from the new value and then hands on to the base. The absolute
 * center and normal are computed from the item's Transform combined with the physical parent's
 * absolute transform.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Programs.Motions
{
    [TypeMapping(typeof(FennoVan.Core.Data.Programs.Motions.CircleMotion))]
    public class CircleMotion : LinearMotionBase, ICircleMotion
    {
        private Point _circleCenter;
        private NormalVector _circleNormal;

        internal CircleMotion(IModelManager modelManager) : base(modelManager) { }

        internal CircleMotion(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // A data item of another type leaves both fields at their defaults.
            var source = item as FennoVan.Core.Data.Programs.Motions.CircleMotion;
            if (source != null)
            {
                _circleCenter = source.CircleCenter;
                _circleNormal = source.CircleNormal;
            }
        }

        public override string DefaultName
        {
            get { return "Circle Motion"; }
        }

        public Point CircleCenter
        {
            get { return _circleCenter; }
            set { Set(ref _circleCenter, value, "CircleCenter"); }
        }

        public NormalVector CircleNormal
        {
            get { return _circleNormal; }
            set { Set(ref _circleNormal, value, "CircleNormal"); }
        }


        public NormalVector AbsoluteNormal
        {
            // Takes the Ez axis of the composed transform
            // PhysicalParent.AbsoluteTransform*Transform, or of Transform alone when there is no
            // physical parent.
            get { return PhysicalParent != null ? (PhysicalParent.AbsoluteTransform*Transform).Ez : Transform.Ez; }
        }

        public Point AbsoluteCenter
        {
            get
            {
                // Same composition as AbsoluteNormal, taking the Origin instead of the Ez axis.
                return PhysicalParent != null ? (PhysicalParent.AbsoluteTransform * Transform).Origin : Transform.Origin;
            }
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Programs.Motions.CircleMotion;
            if (dataItem != null)
            {
                dataItem.CircleCenter = CircleCenter;
                dataItem.CircleNormal = CircleNormal;
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "CircleNormal":
                    // Both casts require newValue to be of the field's type; a value of another
                    // type throws InvalidCastException.
                    _circleNormal = (NormalVector)newValue;
                    break;
                case "CircleCenter":
                    _circleCenter = (Point)newValue;
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
