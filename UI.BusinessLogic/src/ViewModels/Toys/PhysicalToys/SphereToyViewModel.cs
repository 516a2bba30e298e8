using GARSALIA.Data.Metrology;

using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// View model wrapping GARSALIA.Data.Metrology.SphereToy.
    /// </summary>
    [System.Serializable]
    public class SphereToyViewModel : PhysicalToyViewModel<SphereToy>
    {
        /// <summary>
        /// No state beyond the base class is saved for spheres.
        /// </summary>
        protected SphereToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Serialization function
        /// </summary>
        /// <param name="info">container to write state to</param>
        /// <param name="context">XML context to use in serialization</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toy">GARSALIA.Data.Metrology.SphereToy to wrap</param>
        /// <param name="facade">View model services facade</param>
        public SphereToyViewModel(SphereToy toy, IFacade facade) 
            : base(toy, facade) { }

        /// <summary>
        /// Gets the resource name for the icon to use for the display of this toy in the metrology construction tree.
        /// </summary>
        public override string IconResource
        {
            get
            {
                return "SphereIcon";
            }
        }

        /// <summary>
        /// Display property representing transformation information about the toy
        /// </summary>
        [Property(Group.Geometry, order: 5, template: PropertyTemplate.ToyTransformTemplate)]
        public TransformValue Transform
        {
            get
            {
                // Passes false, as the point does; the plane and slot pass true.
                return GetTransformDisplayProperty(false);
            }
        }

        /// <summary>
        /// Display property representing the sphere's radius.
        /// </summary>
        [Property(Group.Geometry, order: 5, template: PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue Radius
        {
            get
            {
                // Radius and diameter are two views of one size; both are supplied by the base
                // class, so editing either is handled there.
                return GetRadiusDisplayProperty();
            }
        }

        /// <summary>
        /// Display property representing the sphere's diameter.
        /// </summary>
        [Property(Group.Geometry, order: 10, template: PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue Diameter
        {
            get
            {
                return GetDiameterDisplayProperty();
            }
        }

        /// <summary>
        /// Display property representing whether to show dimension labels in the graphics window for this toy.
        /// </summary>
        [Property(Group.None, Intersectable = true, Order = 20, 
            PreferedTemplate = PropertyTemplate.BoolEntryLabelLeft)]
        public BoolValue ShowDimensions
        {
            get
            {
                return GetShowDimensionsDisplayProperty();
            }
        }

        /// <summary>
        /// Display property representing the font size for dimension labels in the graphics window for this toy.
        /// </summary>
        [Property(Group.None, order: 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public LengthIterator DimensionLabelSizeValue
        {
            get
            {
                // The label size depends on whether the toy currently shows its dimensions.
                return GetDimensionLabelSizeValue(() => Toy.ShowDimensions);
            }
        }

        /// <summary>
        /// Display property representing whether to use the default font size for dimension labels in the graphics window for this toy.
        /// </summary>
        [Property(Group.None, order: 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public BoolValue DimensionLabelSizeDefaultValue
        {
            get
            {
                return GetDimensionLabelSizeDefaultValue();
            }
        }

        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutSphere"));
    }
}
