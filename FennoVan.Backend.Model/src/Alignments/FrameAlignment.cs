/*
 * Alignment model item tied to one Feature, held in a DependencyProperty. When the item is loaded
 * from data, only the feature's key is registered with the converter. Convert writes the feature's
 * id back before the base conversion. A Frame property change message is resolved through the
 * model manager into the feature.
 */
using System.Diagnostics.CodeAnalysis;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Alignments;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Alignments
{
    [TypeMapping(typeof(Core.Data.Alignments.FrameAlignment))]
    public class FrameAlignment : Alignment
    {
        private readonly DependencyProperty _frame;

        [SuppressMessage("ReSharper", "DoNotCallOverridableMethodsInConstructor")]
        internal FrameAlignment(IModelManager modelManager)
            : base(modelManager)
        {
            _frame = new DependencyProperty(this, nameof(Frame), true);
        }

        [SuppressMessage("ReSharper", "DoNotCallOverridableMethodsInConstructor")]
        internal FrameAlignment(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _frame = new DependencyProperty(this, nameof(Frame), true);

            // Any other object leaves the frame unset.
            if (!(item is FennoVan.Core.Data.Alignments.FrameAlignment dataItem))
                return;
            converter.RegisterReference(_frame, dataItem.Frame);
        }

        public override string DefaultName => "Frame Alignment";

        public Feature Frame
        {
            get => _frame.Get<Feature>();
            set => _frame.SetAndNotify(value);
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Alignments.FrameAlignment dataItem)
            {
                // A missing frame is written as a null id.
                dataItem.Frame = Frame?.Id;
            }

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Frame):
                    // The value is cast with as, so anything that is not a BfKey arrives as null.
                    // The frame is set only when TryResolve succeeds; otherwise it keeps its old
                    // value. No update is scheduled here, unlike ReferenceTargetGroup in
                    // BestFitAlignment.
                    if (ModelManager.TryResolve(newValue as BfKey, out Feature frame))
                        _frame.Set(frame);
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
