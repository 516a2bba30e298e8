/*
 * Binds a point construction's cloud-extraction settings to UI fields: two mode checkboxes, an
 * extraction radius and an extraction length. Each field is created lazily and reads the current
 * Settings on demand. Each edit is turned into a command against the construction. Both mode
 * checkboxes derive from the single ExtractionMode value, so at most one can read as checked.
 */
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;

namespace UI.BusinessLogic.Bindables
{
    public class PointGeometryConstructionCloudExtractionSettingsBindable : TypedSettingsBindableBase<PointCloudExtractionSettings>
    {
        /// <summary>
        /// Each backing field is filled on the first read of its property and reused afterwards.
        /// </summary>
        LengthValue _extractionRadius;
        LengthValue _extractionLength;
        BoolValue _sphericalMode;
        BoolValue _cylindricalMode;

        /// <summary>
        /// Drives whether the length field is enabled; it is false when Settings is null.
        /// </summary>
        private bool UsingCylindricalExtraction => Settings?.ExtractionMode == PointCloudExtractionSettings.ExtractionMethods.Cylindric;

        public PointGeometryConstructionCloudExtractionSettingsBindable(IFacade facade, GeometryConstruction constructions) : base(facade, constructions) { }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.PointCloudExtractionSettings)]
        public BoolValue SphericalMode
        {
            get
            {
                // Checked only when the mode is Spherical; with null settings the comparison is
                // false. The command always carries Spherical, so any user change to this box
                // requests that mode.
                return _sphericalMode ?? (_sphericalMode = new BoolValue(() => Localization.Strings.Spherical)
                {
                    DataSource = () => Settings?.ExtractionMode == PointCloudExtractionSettings.ExtractionMethods.Spherical,
                    OnUserChanged = () => new SetExtractionModeCommand(_facade, Construction.Yield(), PointCloudExtractionSettings.ExtractionMethods.Spherical)
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.PointCloudExtractionSettings)]
        public BoolValue CylindricalMode
        {
            get
            {
                // Mirrors SphericalMode for Cylindric. When this command switches the mode,
                // SphericalMode's source reads false.
                return _cylindricalMode ?? (_cylindricalMode = new BoolValue(() => Localization.Strings.Cylindrical)
                {
                    DataSource = () => Settings?.ExtractionMode == PointCloudExtractionSettings.ExtractionMethods.Cylindric,
                    OnUserChanged = () => new SetExtractionModeCommand(_facade, Construction.Yield(), PointCloudExtractionSettings.ExtractionMethods.Cylindric)
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.PointCloudExtractionSettings)]
        public LengthValue ExtractionRadius
        {
            get
            {
                // A null Settings gives a null radius. An edit sends the field's BuildingValue,
                // read from the stored field when the callback runs.
                return _extractionRadius ?? (_extractionRadius = new LengthValue(() => _facade, () => Localization.Strings.Radius)
                {
                    DataSource = () => Settings?.ExtractionRadius,
                    OnUserChanged = () => new SetExtractionRadiusCommand(_facade, Construction.Yield(), _extractionRadius.BuildingValue)
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.PointCloudExtractionSettings)]
        public LengthValue ExtractionLength
        {
            get
            {
                // Length is editable only in cylindrical extraction. For example, with the mode
                // set to Spherical, EnabledCheck returns false and the field is disabled while
                // still showing the stored length.
                return _extractionLength ?? (_extractionLength = new LengthValue(() => _facade, () => Localization.Strings.Length)
                {
                    DataSource = () => Settings?.ExtractionLength,
                    OnUserChanged = () => new SetExtractionLengthCommand(_facade, Construction.Yield(), _extractionLength.BuildingValue),
                    EnabledCheck = () => UsingCylindricalExtraction
                });
            }
        }
    }
}
