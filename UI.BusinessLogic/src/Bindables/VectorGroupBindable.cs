/*
 * Exposes vector display settings (labels, magnification, graphic type, spike radius, line
 * thickness) as lazily created display values, and stores those settings in a serializable class.
 * Each display reads its value through Settings from the provider. A user edit builds a
 * Set…Command over a new one-element list holding that provider. The iterators also get a direct
 * callback that calls the command class's static update on the provider's toy without creating a
 * command. Spike radius and line thickness are shown only for their matching graphic type.
 * VectorGroupSettings holds the five values, applies SetDefaults on normal construction, and
 * writes and reads them under fixed keys.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using System;
using UI.BusinessLogic.Commands;
using System.Linq;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;

using UI.Localization;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Vector display settings for one settings provider. Every user edit becomes a command over a
    /// one-element provider list, so changes stay undoable.
    /// </summary>
    public class VectorGroupBindable : RefreshableVmBase, IVectorGroupBindable
    {
        /// <summary>
        /// Passed to every command and static update call.
        /// </summary>
        private readonly IFacade _facade;
        /// <summary>
        /// The only link to both the settings and the toy; each command receives it wrapped in a
        /// fresh list.
        /// </summary>
        private readonly IVectorGroupSettingsProvider _settingsProvider;

        /// <summary>
        /// Read through the provider each time, so a replaced settings object is picked up without
        /// rebuilding these values.
        /// </summary>
        private IVectorGroupSettings Settings => _settingsProvider.VectorGroupSettings;

        /// <summary>
        /// Nothing is read from the provider here; each display reads it only when created or
        /// evaluated.
        /// </summary>
        public VectorGroupBindable(IFacade facade, IVectorGroupSettingsProvider settingsProvider)
        {
            _facade = facade;
            _settingsProvider = settingsProvider;
        }

        private BoolValue _showLabelsDisplay;
        [Mapping.Property(Group.None, true, 1, null,
            compositeGroup: CompositeGroup.VectorGroup)]
        public BoolValue ShowLabelsDisplay
        {
            get
            {
                // The ?? with assignment creates the value once and returns the cached one
                // afterwards. BuildingValue is read when OnUserChanged runs, so the command
                // carries the value the user just set.
                return _showLabelsDisplay ??
                    (_showLabelsDisplay = new BoolValue(
                        () => Strings.Show_Labels,
                        DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Settings.ShowLabels,
                        OnUserChanged = () => new SetVectorLabelsCommand(_facade, new[] { _settingsProvider }.ToList(), _showLabelsDisplay.BuildingValue)
                    });
            }
        }

        private ScaleIterator _vectorMagnificationDisplay;
        [Mapping.Property(Group.None, true, 1, null,
            compositeGroup: CompositeGroup.VectorGroup)]
        public IIterativeValue VectorMagnificationDisplay
        {
            get
            {
                // Only a lower bound is set; magnification has no MaxValue. At the minimum 0.001
                // the proportional step is 0.0002.
                return _vectorMagnificationDisplay ??
                    (_vectorMagnificationDisplay = new ScaleIterator(
                        _facade,
                        new ScaleValue(
                            () => _facade,
                            () => Strings.Magnification,
                            DisplayPropertyTooltip.None
                            )
                        {
                            DataSource = () => Settings.Magnification,
                            MinValue = 0.001,
                            CommandWhenChanged = (value) => new SetVectorMagnificationCommand(_facade, new[] { _settingsProvider }.ToList(), value)
                        },
                        (value) => SetVectorMagnificationCommand.UpdateMagnification(value, _settingsProvider.GetToy(), _facade))
                    {
                        // The step is proportional, 20% of the current value, so 100 steps by 20.
                        // MinValue keeps it above zero, which would otherwise leave a zero step.
                        StepSizeFunction = (displayValue) => displayValue * 0.2
                    });
            }
        }

        private SelectableValue<VectorGraphicType> _graphicTypeDisplay;
        [Mapping.Property(Group.None, true, 1, null,
            compositeGroup: CompositeGroup.VectorGroup)]
        public SelectableValue<VectorGraphicType> GraphicTypeDisplay
        {
            get
            {
                if (_graphicTypeDisplay == null)
                {
                    // Enum.GetValues lists every VectorGraphicType member in order of its
                    // underlying value, so a new enum member appears as a choice without changes
                    // here. NamerFunc turns each member into its translated text.
                    _graphicTypeDisplay = new SelectableValue<VectorGraphicType>(false,
                        () => Enum.GetValues(typeof(VectorGraphicType)).OfType<VectorGraphicType>().ToList(),
                        () => Settings.GraphicType,
                        () => Strings.Type,
                        DisplayPropertyTooltip.None)
                    {
                        // CurrentSelection is read when the handler runs, giving the newly chosen
                        // type.
                        OnUserChanged = () => new SetVectorGraphicTypeCommand(_facade, new[] { _settingsProvider }.ToList(), _graphicTypeDisplay.CurrentSelection),
                        NamerFunc = (type) => EnumHelper.GetLocalizationKey(type).Translate(),
                    };
                }
                return _graphicTypeDisplay;

            }
        }


        private LengthIterator _spikeRadiusDisplay;
        [Mapping.Property(Group.None, true, 1, null,
            compositeGroup: CompositeGroup.VectorGroup)]
        public LengthIterator SpikeRadiusDisplay
        {
            get
            {
                // Shown only for the Spike type. Switching to Line hides this value and shows the
                // thickness value instead.
                return _spikeRadiusDisplay ??
                    (_spikeRadiusDisplay = new LengthIterator(
                        _facade,
                        new LengthValue(
                            () => _facade,
                            () => Strings.Spike_Radius,
                            DisplayPropertyTooltip.None
                            )
                        {
                            DataSource = () => Settings.SpikeRadius,
                            MinValue = 0.001,
                            VisibilityCheck = () => Settings.GraphicType == VectorGraphicType.Spike,
                            CommandWhenChanged = (value) => new SetVectorSpikeRadiusCommand(_facade, new[] { _settingsProvider }.ToList(), value)
                        },
                        (value) => SetVectorSpikeRadiusCommand.UpdateSpikeRadius(value, _settingsProvider.GetToy(), _facade))
                    {
                        // The step is 5% of the current value, so the default 0.0625 steps by
                        // about 0.003.
                        StepSizeFunction = (displayValue) => displayValue * 0.05
                    });
            }
        }

        private IntIterator _lineThickness;
        [Mapping.Property(Group.None, true, 1, null,
            compositeGroup: CompositeGroup.VectorGroup)]
        public IIterativeValue LineThicknessDisplay
        {
            get
            {
                // Thickness is limited to 1 through 20, and the default of 2 from SetDefaults lies
                // inside that range. No StepSizeFunction is set here, unlike the two double
                // iterators.
                return _lineThickness ??
                   (_lineThickness = new IntIterator(
                       _facade,
                       new IntValue(
                           () => _facade,
                           () => Strings.Thickness,
                           DisplayPropertyTooltip.None
                           )
                       {
                           MinValue = 1,
                           MaxValue = 20,
                           DataSource = () => Settings.LineThickness,
                           VisibilityCheck = () => Settings.GraphicType == VectorGraphicType.Line,
                           CommandWhenChanged = (value) => new SetVectorLineThicknessCommand(_facade, new[] { _settingsProvider }.ToList(), value)
                       },
                       (value) => SetVectorLineThicknessCommand.UpdateLineThickness(value, _settingsProvider.GetToy(), _facade)));
            }
        }
    }

    /// <summary>
    /// Custom serialization under fixed key names. Renaming a key or changing a field type breaks
    /// reading previously saved settings.
    /// </summary>
    [Serializable]
    public class VectorGroupSettings : IVectorGroupSettings, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Plain backing fields that the properties read and write directly, and that serialization
        /// saves and restores.
        /// </summary>
        private double _magnification;
        private int _lineThickness;
        private VectorGraphicType _graphicType;
        private double _spikeRadius;
        private bool _showLabels;

        /// <summary>
        /// The reading constructor and GetObjectData both use these keys, so the two must stay in
        /// step.
        /// </summary>
        private const string MagnificationKey = "Magnification";
        private const string LineThicknessKey = "LineThickness";
        private const string VectorGraphicTypeKey = "VectorGraphicType";
        private const string SpikeRadiusKey = "SpikeRadius";
        private const string ShowLabelsKey = "ShowLabels";

        /// <summary>
        /// Every key must be present in the stream. All five are read here with no fallback to
        /// defaults.
        /// </summary>
        protected VectorGroupSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // This constructor does not call SetDefaults, so every value comes from the stream,
            // ShowLabels included.
            info.GetValue(MagnificationKey, out _magnification);
            info.GetValue(LineThicknessKey, out _lineThickness);
            info.GetValue(VectorGraphicTypeKey, out _graphicType);
            info.GetValue(SpikeRadiusKey, out _spikeRadius);
            info.GetValue(ShowLabelsKey, out _showLabels);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // SerializationInfo stores entries by name, so the write order does not need to match
            // the read order.
            info.AddValue(MagnificationKey, _magnification);
            info.AddValue(LineThicknessKey, _lineThickness);
            info.AddValue(VectorGraphicTypeKey, _graphicType);
            info.AddValue(SpikeRadiusKey, _spikeRadius);
            info.AddValue(ShowLabelsKey, _showLabels);
        }


        /// <summary>
        /// Normal construction starts from the defaults, while deserialization uses the protected
        /// constructor instead.
        /// </summary>
        public VectorGroupSettings()
        {
            SetDefaults();
        }

        /// <summary>
        /// ShowLabels is not reset here and keeps its current value, which is false for a new
        /// instance.
        /// </summary>
        public void SetDefaults()
        {
            // The defaults fit the display limits: magnification 100 is above 0.001, spike radius
            // 0.0625 is above 0.001, and thickness 2 is within 1 to 20.
            Magnification = 100;
            LineThickness = 2;
            GraphicType = VectorGraphicType.Spike;
            SpikeRadius = 0.0625;
        }

        /// <summary>
        /// The setters store any value without checks; the limits exist only in the display values
        /// of VectorGroupBindable.
        /// </summary>
        public double Magnification
        {
            get { return _magnification; }
            set { _magnification = value; }
        }
        public int LineThickness
        {
            get { return _lineThickness; }
            set { _lineThickness = value; }
        }

        public VectorGraphicType GraphicType
        {
            get { return _graphicType; }
            set { _graphicType = value; }
        }

        public double SpikeRadius
        {
            get { return _spikeRadius; }
            set { _spikeRadius = value; }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set { _showLabels = value; }
        }
    }
}
