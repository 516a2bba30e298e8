/*
 * Model-side joint motion holding one parameter object. On construction it takes a Clone of a
 * matching data item's parameters, and Convert writes a Clone out again before calling the base,
 * so model and data item never hold the same reference from these paths. OnPropertyChanged calls
 * SetInvalid after assigning, alongside the setter's SetAndSetInvalid path.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Motions
{
    [TypeMapping(typeof(FennoVan.Core.Data.Programs.Motions.JointMotion))]
    public class JointMotion : Motion, IJointMotion
    {
        /// <summary>
        /// Starts as a fresh parameter object, so Parameters is non-null before any assignment.
        /// </summary>
        private IJointMotionParameters _parameters = new JointMotionParameters();

        internal JointMotion(IModelManager modelManager) : base(modelManager) { }

        internal JointMotion(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            var source = item as FennoVan.Core.Data.Programs.Motions.JointMotion;
            // source.Parameters must be non-null here, or calling Clone throws
            // NullReferenceException.
            if (source != null) _parameters = source.Parameters.Clone();
        }

        public override string DefaultName
        {
            get { return "Joint Motion"; }
        }

        public IJointMotionParameters Parameters
        {
            get { return _parameters; }
            set { SetAndSetInvalid(ref _parameters, value, "Parameters"); }
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Programs.Motions.JointMotion;
            if (dataItem != null)
            {
                dataItem.Parameters = Parameters.Clone();
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "Parameters":
                    // The cast is to the concrete JointMotionParameters, so any other
                    // IJointMotionParameters implementation throws InvalidCastException.
                    _parameters = (JointMotionParameters) newValue;
                    SetInvalid();
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
