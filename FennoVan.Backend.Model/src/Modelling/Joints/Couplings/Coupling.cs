/*
 * Abstract model item for a coupling that sits under a joint and refers to a second, coupled
 * joint. The reference is held in a DependencyProperty. On load, the stored key is handed to the
 * converter; on save, only the joint's Id is written. A remote change arrives as a key, which is
 * resolved through the model manager.
 */
using System;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;

namespace FennoVan.Backend.Model.Modelling.Joints.Couplings
{
    [TypeMappingAttribute(typeof (Core.Data.Modelling.Joints.Couplings.Coupling))]
    public abstract class Coupling : Item
    {
        private readonly DependencyProperty _coupledJoint;

        internal Coupling(IModelManager modelManager)
            : base(modelManager)
        {
            _coupledJoint = new DependencyProperty(this, nameof(CoupledJoint), true);
        }

        internal Coupling(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _coupledJoint = new DependencyProperty(this, nameof(CoupledJoint), true);

            var coupling = item as Core.Data.Modelling.Joints.Couplings.Coupling;
            // The key is registered with the converter instead of being resolved here. When item
            // is not a data Coupling, no reference is registered.
            if (coupling != null)
                converter.RegisterReference(_coupledJoint, coupling.CoupledJoint);
        }

        public override string DefaultName => @"Coupling";

        /// <summary>
        /// Null when the parent is not a Joint, because the as cast does not throw.
        /// </summary>
        public Joint ParentJoint => Parent as Joint;

        public Joint CoupledJoint
        {
            get { return _coupledJoint.Get<Joint>(); }
            set { _coupledJoint.SetAndNotify(value); }
        }
        
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            var coupling = item as Core.Data.Modelling.Joints.Couplings.Coupling;
            if (coupling != null)
            {
                // Null is written when no joint is coupled.
                coupling.CoupledJoint = CoupledJoint?.Id;
            }

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof (CoupledJoint):
                    Joint joint;
                    // A newValue that is not a BfKey becomes null before the lookup. If TryResolve
                    // fails, the current joint is kept and only the base sees the change.
                    if (ModelManager.TryResolve(newValue as BfKey, out joint))
                        _coupledJoint.Set(joint);
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
