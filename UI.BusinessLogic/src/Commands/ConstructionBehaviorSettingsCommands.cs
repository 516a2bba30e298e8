/*
 * Eight undoable commands each change one numeric cloud-extraction setting on a group of geometry
 * constructions: four slot settings, a linear offset each for cone and cylinder settings, and a
 * radius and a length for point settings. Every class follows the same path. The constructor
 * snapshots each construction's current value into a dictionary, Do writes the single new value to
 * every construction, and Undo writes each snapshotted value back. Each write goes through a
 * private SetValue that assigns the property and then calls PostChangesToToy for that
 * construction, and Do and Undo call RequestDirtSweep once after their loop.
 */
namespace UI.BusinessLogic.Commands
{
    using UI.BusinessLogic.Base;

    using Interfaces.Data;
    using GARSALIA.Data.Metrology;
    using Localization;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Strings = UI.Localization.Strings;

    /// <summary>
    /// Sets RadialOffset on slot settings. For example, with a construction at 0.5 and newValue
    /// 1.2, Do leaves it at 1.2 and Undo returns it to 0.5. Calling Do again after Undo reapplies
    /// 1.2, because both values stay stored.
    /// </summary>
    public class SetSlotRadialOffsetCloudSettingCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Radial_Offset;

        /// <summary>
        /// Keyed by construction, filled once in the constructor and only read afterwards, so it
        /// keeps the pre-command values for every Undo.
        /// </summary>
        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetSlotRadialOffsetCloudSettingCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            // ToDictionary throws on a null sequence or on two entries that are equal as keys, so
            // constructions must be non-null and free of duplicates. An empty sequence gives an
            // empty snapshot, and Do and Undo then only call RequestDirtSweep. Each construction's
            // settings must be SlotCloudExtractionSettings, because otherwise the as cast yields
            // null and reading RadialOffset throws.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).RadialOffset);
        }

        /// <summary>
        /// Do and Undo both use this method, so a change and its reversal take the same path: the
        /// property write first, then the post for that construction.
        /// </summary>
        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).RadialOffset = value;

            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            // Constructions is enumerated again on every Do call, while Undo walks the snapshot's
            // keys instead.
            Constructions.ForEach(c => SetValue(c, _newValue));

            // Called once after all constructions are updated, not once per construction.
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Each construction gets back its own earlier value, so constructions that differed
            // before Do differ again after Undo.
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Same snapshot, Do and Undo pattern as the radial offset command, applied to RadialBandwith
    /// of slot settings.
    /// </summary>
    public class SetSlotRadialBandwidthCloudSettingCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Radial_Bandwidth;

        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetSlotRadialBandwidthCloudSettingCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            // The snapshot is taken here, not in Do. If the value changes elsewhere between
            // creation and Do, Undo restores the creation-time value rather than the one Do
            // overwrote.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).RadialBandwith);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).RadialBandwith = value;

            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            Constructions.ForEach(c => SetValue(c, _newValue));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Sets DepthOffset on slot settings; both the snapshot and each write need
    /// SlotCloudExtractionSettings.
    /// </summary>
    public class SetSlotDepthOffsetCloudSettingsCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Depth_Offset;

        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetSlotDepthOffsetCloudSettingsCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            // A construction whose settings are of another type makes the constructor throw, so no
            // command object is created for a mixed group.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).DepthOffset);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).DepthOffset = value;

            // Every command in this namespace passes the same two true arguments here.
            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            Constructions.ForEach(c => SetValue(c, _newValue));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Sets DepthBandwith on slot settings, with the same casting and snapshot rules as the other
    /// slot commands.
    /// </summary>
    public class SetSlotDepthBandwidthCloudSettingsCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Depth_Bandwidth;

        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetSlotDepthBandwidthCloudSettingsCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).DepthBandwith);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as SlotCloudExtractionSettings).DepthBandwith = value;

            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            // Do contains no await, so it runs synchronously and returns an already completed
            // task; all writes are finished when the call returns.
            Constructions.ForEach(c => SetValue(c, _newValue));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Restoring a value also posts that construction again, so Undo produces the same
            // per-construction calls as Do.
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Sets LinearOffset on cone settings. It shares its Description string with the cylinder
    /// command, so the two cannot be told apart by Description alone.
    /// </summary>
    public class SetLinearOffsetCloudSettingsCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Linear_Offset;

        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetLinearOffsetCloudSettingsCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            // Needs ConeCloudExtractionSettings; constructions with cylinder settings must go
            // through SetLinearOffsetForCylinderCloudSettingsCommand instead.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as ConeCloudExtractionSettings).LinearOffset);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as ConeCloudExtractionSettings).LinearOffset = value;

            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            // The same newValue goes to every construction, whatever value each held before.
            Constructions.ForEach(c => SetValue(c, _newValue));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Cylinder counterpart of the cone linear offset command: same property name, with a different
    /// settings type in each cast.
    /// </summary>
    public class SetLinearOffsetForCylinderCloudSettingsCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Linear_Offset;

        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetLinearOffsetForCylinderCloudSettingsCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            // The cast target is CylinderCloudExtractionSettings, so a cone construction here
            // makes the constructor throw.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as CylinderCloudExtractionSettings).LinearOffset);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as CylinderCloudExtractionSettings).LinearOffset = value;

            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            Constructions.ForEach(c => SetValue(c, _newValue));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Sets ExtractionRadius on point cloud-extraction settings for each construction.
    /// </summary>
    public class SetExtractionRadiusCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Radius;

        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetExtractionRadiusCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            // Needs PointCloudExtractionSettings, as does the length command below, so one group
            // can be given both a radius command and a length command.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as PointCloudExtractionSettings).ExtractionRadius);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as PointCloudExtractionSettings).ExtractionRadius = value;

            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            Constructions.ForEach(c => SetValue(c, _newValue));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Only constructions captured at creation are restored, even if the Constructions
            // sequence would now yield different items.
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Sets ExtractionLength on point cloud-extraction settings, with the same snapshot and undo
    /// rules as the radius command.
    /// </summary>
    public class SetExtractionLengthCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Length;

        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetExtractionLengthCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;

            Constructions = constructions;

            // With a construction at length 10 and newValue 15, the snapshot holds 10, Do writes
            // 15 and Undo writes 10 back.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as PointCloudExtractionSettings).ExtractionLength);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as PointCloudExtractionSettings).ExtractionLength = value;

            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            // The writes happen in the order of Constructions, and each one is posted before the
            // next construction is touched.
            Constructions.ForEach(c => SetValue(c, _newValue));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));

            // Like Do, Undo ends with a single RequestDirtSweep after all the values are restored.
            RequestDirtSweep();
        }
    }
}
