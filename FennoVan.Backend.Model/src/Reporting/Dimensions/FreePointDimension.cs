/*
 * Model-side dimension between two referenced visual items, each with its own offset transform,
 * plus a distance vector. Both constructors create the two dependency properties first. The data
 * constructor then copies distance and offsets and hands the stored reference keys to the
 * converter rather than looking the items up itself. Convert writes the values back and turns each
 * reference into its Id, or null when unset, while OnPropertyChanged maps each property name to
 * its field and resolves reference keys through the dependency properties.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Reporting.Dimensions;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Reporting.Dimensions
{
    [TypeMapping(typeof (FennoVan.Core.Data.Reporting.Dimensions.FreePointDimension))]
    public class FreePointDimension : Dimension
    {
        /// <summary>
        /// Hold the two referenced items; Reference1 and Reference2 read and write through these
        /// instead of plain fields.
        /// </summary>
        private readonly DependencyProperty _reference1;
        private readonly DependencyProperty _reference2;
        /// <summary>
        /// Defaults used when no matching data item is supplied: a zero distance and identity
        /// offsets.
        /// </summary>
        private Vector _distance = Vector.Zero;
        private Transform _offset1 = Transform.Identity;
        private Transform _offset2 = Transform.Identity;

        internal FreePointDimension(IModelManager modelManager)
            : base(modelManager)
        {
            _reference1 = new DependencyProperty(this, "Reference1", true);
            _reference2 = new DependencyProperty(this, "Reference2", true);
        }

        internal FreePointDimension(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Created before the type check below, so the references exist even when item is not a
            // FreePointDimension.
            _reference1 = new DependencyProperty(this, "Reference1", true);
            _reference2 = new DependencyProperty(this, "Reference2", true);

            var source = item as FennoVan.Core.Data.Reporting.Dimensions.FreePointDimension;
            if (source == null) return;
            _distance = source.Distance;
            _offset1 = source.Offset1;
            _offset2 = source.Offset2;
            // Each stored key is passed to the converter together with its dependency property;
            // this constructor does not look the item up itself.
            converter.RegisterReference(_reference1, source.Reference1);
            converter.RegisterReference(_reference2, source.Reference2);
        }

        public override string DefaultName
        {
            get { return "Free Point Dimension"; }
        }

        public Vector Distance
        {
            get { return _distance; }
            set { Set(ref _distance, value, "Distance"); }
        }

        public Transform Offset1
        {
            get { return _offset1; }
            set { Set(ref _offset1, value, "Offset1"); }
        }

        public Transform Offset2
        {
            get { return _offset2; }
            set { Set(ref _offset2, value, "Offset2"); }
        }

        public VisualItem Reference1
        {
            get { return _reference1.Get<VisualItem>(); }
            // Goes through SetAndNotify on the dependency property rather than Set, unlike the
            // value properties.
            set { _reference1.SetAndNotify(value); }
        }

        public VisualItem Reference2
        {
            get { return _reference2.Get<VisualItem>(); }
            set { _reference2.SetAndNotify(value); }
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Reporting.Dimensions.FreePointDimension;
            if (dataItem != null)
            {
                dataItem.Distance = Distance;
                dataItem.Offset1 = Offset1;
                dataItem.Offset2 = Offset2;
                dataItem.Reference1 = Reference1 != null ? Reference1.Id : null;
                dataItem.Reference2 = Reference2 != null ? Reference2.Id : null;
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "Reference1":
                    // A null key clears the reference. If a key does not resolve, the old
                    // reference stays as it was.
                    _reference1.SetFromKey<VisualItem>(newValue);
                    break;
                case "Reference2":
                    _reference2.SetFromKey<VisualItem>(newValue);
                    break;
                case "Distance":
                    // Value properties are cast from newValue; a value of a different type throws
                    // InvalidCastException.
                    _distance = (Vector) newValue;
                    break;
                case "Offset1":
                    _offset1 = (Transform) newValue;
                    break;
                case "Offset2":
                    _offset2 = (Transform) newValue;
                    break;
            }
            // Runs for every name, including ones not matched above, so the base class sees each
            // change.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

    }
}
