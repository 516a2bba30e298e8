/*
 * Model-side arc motion that adds one auxiliary transform on top of the linear-motion-base data.
 * It copies that transform in from a matching data item when built and writes it back out in
 * Convert before the base fields. It also exposes the transform composed with the physical
 * parent's absolute transform. The property setter goes through Set, while OnPropertyChanged
 * writes the field directly and then defers to the base.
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
    [TypeMapping(typeof (FennoVan.Core.Data.Programs.Motions.ArcMotion))]
    public class ArcMotion : LinearMotionBase, IArcMotion
    {
        private Transform _auxiliary;

        internal ArcMotion(IModelManager modelManager) : base(modelManager) { }

        internal ArcMotion(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // When item is not the data ArcMotion type, the cast yields null and _auxiliary keeps
            // its default value.
            var source = item as FennoVan.Core.Data.Programs.Motions.ArcMotion;
            if (source != null)
            {
                _auxiliary = source.Auxiliary;
            }
        }

        public override string DefaultName
        {
            get { return "Arc Motion"; }
        }

        public Transform Auxiliary
        {
            get { return _auxiliary; }
            set { Set(ref _auxiliary, value, "Auxiliary"); }
        }

        /// <summary>
        /// Parent absolute transform times Auxiliary, or Auxiliary alone when there is no physical
        /// parent.
        /// </summary>
        public Transform AuxiliaryAbsoluteTransform
        {
            get
            {
                // With a parent whose absolute transform is P, the result is P*Auxiliary; the
                // operand order matters because transform products do not generally commute.
                return PhysicalParent != null ? PhysicalParent.AbsoluteTransform*Auxiliary : Auxiliary;
            }
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Programs.Motions.ArcMotion;
            if (dataItem != null)
            {
                dataItem.Auxiliary = Auxiliary;
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "Auxiliary":
                    // Assigns the field directly rather than through the Auxiliary setter, so Set
                    // is not called again for this change.
                    _auxiliary = (Transform) newValue;
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
