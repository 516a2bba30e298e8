/*
 * Models a fixture that holds at most one part. Assigning Part keeps a back-link: it sets the new
 * part's PhysicalParent to this fixture and clears it on the part being replaced. Dropping a
 * single part onto the fixture re-expresses the part's transform relative to the fixture before
 * attaching it. Deleting the fixture clears the Tool of an enclosing flange. The part travels to
 * and from the data object as a key: it is registered with the converter on load and resolved
 * through the model manager when a property message arrives.
 */
using System.Collections.Generic;
using System.Linq;

using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Modelling.Components;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Parts;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Fixtures
{
    [TypeMappingAttribute(typeof(FennoVan.Core.Data.Fixtures.Fixture))]
    public class Fixture : PhysicalItem, ISnappableModel, IDependency
    {
        private Part _part;

        internal Fixture(IModelManager modelManager) : base(modelManager)
        {
        }

        internal Fixture(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is FennoVan.Core.Data.Fixtures.Fixture f)) return;

            // When the data has no part key, _part stays null.
            if (f.Part != null)
                converter.RegisterReference(this, nameof(_part), f.Part);
        }

        public override string DefaultName { get { return "Fixture"; } }

        public Part Part
        {
            get { return _part; }
            set 
            { 
                Set(ref _part, value, (oldPart, newPart)=>
                {
                    if(oldPart != null)
                        oldPart.PhysicalParent = null;

                    if (newPart != null)
                        newPart.PhysicalParent = this;
                }, nameof(Part)); 
            }
        }

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            if(dropItems.Count == 1)
            {
                if(dropItems.FirstOrDefault() is Part dropPart)
                {
                    // The local transform A = F⁻¹·P, so F·A gives back the part's old absolute
                    // transform. For example, a fixture translated 10 along x and a part
                    // translated 15 give a local offset of 5.
                    dropPart.Transform = AbsoluteTransform.Inverse() * dropPart.AbsoluteTransform;

                    Part = dropPart;
                    return;
                }
            }

            base.Drop(dropItems, dropPosition);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if(item is FennoVan.Core.Data.Fixtures.Fixture vFixture && Part != null)
                vFixture.Part = Part.Id;

            base.Convert(converter, item);
        }

        protected override void OnDeleting()
        {
            var flange = FindPhysicalParent<Flange>();
            if (flange != null)
                flange.Tool = null;
            
            base.OnDeleting();
        }

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "Part":
                    // newValue is a key, not a part. Because the field is set directly, the
                    // setter's callback does not run, so the resolved part gets its back-link here
                    // instead.
                    ModelManager.TryResolve(newValue as BfKey, out _part);

                    if (_part != null)
                        _part.PhysicalParent = this;
                    break;
                default:
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void UnassignChild()
        {
            // Goes through the setter, so the removed part's PhysicalParent is cleared as well.
            Part = null;
        }
    }
}
