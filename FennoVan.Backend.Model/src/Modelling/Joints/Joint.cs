/*
 * Abstract model item for a joint. It holds motion limits, elasticity and backlash values, a gear
 * ratio, an axis type, per-value calibration flags, a reference to calibration parameters, and an
 * owned list of couplings. Values start from field defaults, from a data item in the loading
 * constructor, or from subclass constructors. They change either through the property setters or,
 * for remote edits, through OnPropertyChanged, and Convert writes all of them back to a data
 * joint. Changing ZeroOffset or AxisType by either route schedules an update of the parent link.
 */
using System;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Modelling.Components;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Data;
using CoreAxis = FennoVan.Core.Data.Modelling.Joints.Axis;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Modelling.Joints.Couplings;
using FennoVan.Backend.Model.Calibrations.Parameters;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Core.Data.Modelling.Joints;

namespace FennoVan.Backend.Model.Modelling.Joints
{
    [AllowNonUniqueName]
    [TypeMappingAttribute(typeof (Core.Data.Modelling.Joints.Joint))]
    public abstract class Joint : Item
    {
        /// <summary>
        /// Holds the reference to this joint's calibration parameters. It is read through Get and
        /// replaced through SetAndNotify or, for remote changes, through SetFromKey.
        /// </summary>
        private readonly DependencyProperty _calibrationParameters;

        private bool _isExternal;
        private double _zeroOffset;
        private double _torsionalElasticityX;
        private double _torsionalElasticityY;
        private double _torsionalElasticityZ;
        private double _backlash;

        /// <summary>
        /// Every calibrate flag starts true, so all calibratable values of a new joint are enabled.
        /// </summary>
        private bool _calibrateZeroOffset = true;
        private bool _calibrateGearRatio = true;
        private bool _calibrateTorsionalElasticityX = true;
        private bool _calibrateTorsionalElasticityY = true;
        private bool _calibrateTorsionalElasticityZ = true;

        /// <summary>
        /// These are base defaults. RotationalJoint and LinearJoint overwrite the limit and motion
        /// values in their empty-model constructors. A loaded joint keeps these defaults only when
        /// item is not a data Joint.
        /// </summary>
        private double _minLimit = -Math.PI;
        private double _maxLimit = Math.PI;

        private double _maxVelocity = 3000;
        private double _maxAcceleration = 10000;
        private double _maxDeceleration = 10000;

        /// <summary>
        /// The defaults before any load or set are a gear ratio of 1 and a spherical axis.
        /// </summary>
        private double _gearRatio = 1;
        private CoreAxis _axisType = CoreAxis.Spherical;

        internal Joint(IModelManager modelManager)
            : base(modelManager)
        {
            // The literal equals the name of the CalibrationParameters property.
            _calibrationParameters = new DependencyProperty(this, @"CalibrationParameters");

            // OnListChanged compares incoming list names with nameof(Couplings), which equals this
            // literal, so the two must stay the same.
            Couplings = new ObservableCollection(this, @"Couplings", ModelManager);
        }

        internal Joint(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _calibrationParameters = new DependencyProperty(this, @"CalibrationParameters");

            Couplings = new ObservableCollection(this, @"Couplings", ModelManager);

            var joint = item as Core.Data.Modelling.Joints.Joint;
            // For any other data type, every field keeps its default and Couplings stays empty.
            if (joint == null) return;

            _torsionalElasticityX = joint.TorsionalElasticityX;
            _torsionalElasticityY = joint.TorsionalElasticityY;
            _torsionalElasticityZ = joint.TorsionalElasticityZ;
            _zeroOffset = joint.ZeroOffset;

            _minLimit = joint.MinLimit;
            _maxLimit = joint.MaxLimit;

            _maxVelocity = joint.MaxVelocity;
            _maxAcceleration = joint.MaxAcceleration;
            _maxDeceleration = joint.MaxDeceleration;
            _isExternal = joint.IsExternal;
            _axisType = joint.AxisType;
            _backlash = joint.Backlash;
            _gearRatio = joint.GearRatio;

            _calibrateZeroOffset = joint.CalibrateZeroOffset;
            _calibrateTorsionalElasticityX = joint.CalibrateTorsionalElasticityX;
            _calibrateTorsionalElasticityY = joint.CalibrateTorsionalElasticityY;
            _calibrateTorsionalElasticityZ = joint.CalibrateTorsionalElasticityZ;
            _calibrateGearRatio = joint.CalibrateGearRatio;

            // The converter creates each stored coupling, which is then added with AddOnLoad.
            foreach (var j in joint.Couplings)
                Couplings.AddOnLoad(converter.Create<Item>(j));
        }

        public override string DefaultName => @"Joint";

        public JointCalibrationParameters CalibrationParameters
        {
            get { return _calibrationParameters.Get<JointCalibrationParameters>(); }
            set { _calibrationParameters.SetAndNotify(value); }
        }

        /// <summary>
        /// This is a hard cast: it throws InvalidCastException when the parent is not a Link and
        /// yields null when there is no parent. The ZeroOffset and AxisType paths call it only
        /// after the new value is stored.
        /// </summary>
        public Link ParentLink => (Link) Parent;

        public bool CalibrateZeroOffset
        {
            get { return _calibrateZeroOffset; }
            set { Set(ref _calibrateZeroOffset, value, nameof(CalibrateZeroOffset)); }
        }

        public double ZeroOffset
        {
            get { return _zeroOffset; }
            set
            {
                // The parent link is rescheduled only when Set returns true.
                if (Set(ref _zeroOffset, value, nameof(ZeroOffset)))
                    ModelManager.ScheduleUpdate(ParentLink);
            }
        }

        public ObservableCollection Couplings { get; }

        public bool CalibrateTorsionalElasticityX
        {
            get { return _calibrateTorsionalElasticityX; }
            set { Set(ref _calibrateTorsionalElasticityX, value, nameof(CalibrateTorsionalElasticityX)); }
        }

        public bool CalibrateTorsionalElasticityY
        {
            get { return _calibrateTorsionalElasticityY; }
            set { Set(ref _calibrateTorsionalElasticityY, value, nameof(CalibrateTorsionalElasticityY)); }
        }

        public bool CalibrateTorsionalElasticityZ
        {
            get { return _calibrateTorsionalElasticityZ; }
            set { Set(ref _calibrateTorsionalElasticityZ, value, nameof(CalibrateTorsionalElasticityZ)); }
        }

        public double TorsionalElasticityX
        {
            get { return _torsionalElasticityX; }
            set { Set(ref _torsionalElasticityX, value, nameof(TorsionalElasticityX)); }
        }

        public double TorsionalElasticityY
        {
            get { return _torsionalElasticityY; }
            set { Set(ref _torsionalElasticityY, value, nameof(TorsionalElasticityY)); }
        }

        public double TorsionalElasticityZ
        {
            get { return _torsionalElasticityZ; }
            set { Set(ref _torsionalElasticityZ, value, nameof(TorsionalElasticityZ)); }
        }

        public double MinLimit
        {
            get { return _minLimit; }
            set { Set(ref _minLimit, value, nameof(MinLimit)); }
        }

        public double MaxLimit
        {
            get { return _maxLimit; }
            set { Set(ref _maxLimit, value, nameof(MaxLimit)); }
        }

        public double MaxVelocity
        {
            get { return _maxVelocity; }
            set { Set(ref _maxVelocity, value, nameof(MaxVelocity)); }
        }

        public double MaxAcceleration
        {
            get { return _maxAcceleration; }
            set { Set(ref _maxAcceleration, value, nameof(MaxAcceleration)); }
        }

        public double MaxDeceleration
        {
            get { return _maxDeceleration; }
            set { Set(ref _maxDeceleration, value, nameof(MaxDeceleration)); }
        }

        public bool IsExternal
        {
            get { return _isExternal; }
            set { Set(ref _isExternal, value, nameof(IsExternal)); }
        }

        public bool CalibrateGearRatio
        {
            get { return _calibrateGearRatio; }
            set { Set(ref _calibrateGearRatio, value, nameof(CalibrateGearRatio)); }
        }

        public double GearRatio
        {
            get { return _gearRatio; }
            set { Set(ref _gearRatio, value, nameof(GearRatio)); }
        }

        public double Backlash
        {
            get { return _backlash; }
            set { Set(ref _backlash, value, nameof(Backlash)); }
        }        

        public CoreAxis AxisType
        {
            get { return _axisType; }
            set
            {
                // Same rule as ZeroOffset: the parent link is rescheduled only when Set returns
                // true for the new axis type.
                if (Set(ref _axisType, value, nameof(AxisType)))
                    ModelManager.ScheduleUpdate(ParentLink);
            }
        }

        /// <summary>
        /// Base initialization runs before the couplings, and deletion below uses the same
        /// base-first order, the reverse of what BaseRobot does for calibrations.
        /// </summary>
        protected override void OnInitializing(bool publish)
        {
            base.OnInitializing(publish);

            Couplings.InitializeInternal(publish);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();

            Couplings.DeleteInternal();
        }

        /// <summary>
        /// Couplings join only the all-item walk; IterateTreeTopDown is not overridden here.
        /// BaseRobot.AddCalibration uses this walk, which is how each coupling under a joint
        /// receives CouplingCalibrationParameters.
        /// </summary>
        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);

            Couplings.IterateTopDown(actionOnItem);
        }

        /// <summary>
        /// The scalar values, the parameters Id (null when unset) and each converted coupling are
        /// written only for a data Joint; base.Convert always runs afterwards.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            var joint = item as Core.Data.Modelling.Joints.Joint;
            if (joint != null)
            {
                joint.TorsionalElasticityX = TorsionalElasticityX;
                joint.TorsionalElasticityY = TorsionalElasticityY;
                joint.TorsionalElasticityZ = TorsionalElasticityZ;
                joint.ZeroOffset = ZeroOffset;

                joint.MinLimit = MinLimit;
                joint.MaxLimit = MaxLimit;

                joint.MaxVelocity = MaxVelocity;
                joint.MaxAcceleration = MaxAcceleration;
                joint.MaxDeceleration = MaxDeceleration;
                joint.IsExternal = IsExternal;
                joint.AxisType = AxisType;
                joint.Backlash = Backlash;
                joint.GearRatio = GearRatio;

                joint.CalibrateZeroOffset = CalibrateZeroOffset;
                joint.CalibrateTorsionalElasticityX = CalibrateTorsionalElasticityX;
                joint.CalibrateTorsionalElasticityY = CalibrateTorsionalElasticityY;
                joint.CalibrateTorsionalElasticityZ = CalibrateTorsionalElasticityZ;
                joint.CalibrateGearRatio = CalibrateGearRatio;

                joint.CalibrationParameters = CalibrationParameters?.Id;

                foreach (var j in Couplings)
                    joint.Couplings.Add(converter.Convert<Core.Data.Modelling.Joints.Couplings.Coupling>(j));
            }

            base.Convert(converter, item);
        }

        /// <summary>
        /// Applies a remote change by writing the backing field directly instead of calling the
        /// setter. Each unboxing cast must match the stored type exactly, so a boxed int passed to
        /// a double case throws. Names with no case here go only to the base.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(TorsionalElasticityX):
                    _torsionalElasticityX = (double) newValue;
                    break;

                case nameof(TorsionalElasticityY):
                    _torsionalElasticityY = (double)newValue;
                    break;

                case nameof(TorsionalElasticityZ):
                    _torsionalElasticityZ = (double)newValue;
                    break;

                case nameof(CalibrateZeroOffset):
                    _calibrateZeroOffset = (bool) newValue;
                    break;

                case nameof(CalibrateTorsionalElasticityX):
                    _calibrateTorsionalElasticityX = (bool) newValue;
                    break;

                case nameof(CalibrateTorsionalElasticityY):
                    _calibrateTorsionalElasticityY = (bool)newValue;
                    break;

                case nameof(CalibrateTorsionalElasticityZ):
                    _calibrateTorsionalElasticityZ = (bool)newValue;
                    break;

                case nameof(CalibrateGearRatio):
                    _calibrateGearRatio = (bool)newValue;
                    break;

                case nameof(GearRatio):
                    _gearRatio = (double)newValue;
                    break;

                case nameof(Backlash):
                    _backlash = (double)newValue;
                    break;

                // A null key clears the parameters; a key that cannot be resolved leaves them
                // unchanged.
                case nameof(CalibrationParameters):
                    _calibrationParameters.SetFromKey<JointCalibrationParameters>(newValue);
                    break;

                case nameof(ZeroOffset):
                    _zeroOffset = (double) newValue;
                    // Unlike the setter, this path schedules the update without checking whether
                    // the value changed; the AxisType case below does the same.
                    ModelManager.ScheduleUpdate(ParentLink);
                    break;

                case nameof(MinLimit):
                    _minLimit = (double) newValue;
                    break;

                case nameof(MaxLimit):
                    _maxLimit = (double) newValue;
                    break;

                case nameof(MaxVelocity):
                    _maxVelocity = (double) newValue;
                    break;

                case nameof(MaxAcceleration):
                    _maxAcceleration = (double) newValue;
                    break;

                case nameof(MaxDeceleration):
                    _maxDeceleration = (double) newValue;
                    break;

                case nameof(IsExternal):
                    _isExternal = (bool) newValue;
                    break;

                case nameof(AxisType):
                    _axisType = (CoreAxis) newValue;
                    ModelManager.ScheduleUpdate(ParentLink);
                    break;

            }

            // The base runs after the switch, so it sees the change once this joint's field
            // already holds the new value.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Matched by nameof here but by Couplings.ListName in GetListByName. The base is
            // called for every list, including this one.
            if (listName == nameof(Couplings))
                Couplings.HandleListChanged(listMessage);

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Couplings.ListName)
                return Couplings;

            return base.GetListByName(listName);
        }
    }
}
