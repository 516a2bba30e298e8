/*
 * Common base for the behaviour settings panel models. It holds the facade, the construction (Toy)
 * and the typed behaviour, plus a measurement-limit flag and count that it serializes under two
 * keys. New instances take their limit values from the application settings profile for the
 * behaviour's runtime type. Deserialized instances get only the two limit values back, so
 * RestoreContext must be called to reattach the facade, the construction and the behaviour. Both
 * values are shown through bindables whose user edits issue commands instead of writing the fields
 * directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using static GARSALIA.Fitting.Geometry.CircleFit;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Localization;
using Prism.Events;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    [Serializable]
    public class ConstructionBehaviorSettingsViewModel<TBehavior> : RefreshableVmBase, ISerializable, IConstructionBehaviorSettingsViewModel
        where TBehavior : ConstructionBehavior
    {
        /// <summary>
        /// Protected so that subclasses can pass it to the commands they build; RestoreContext
        /// reassigns it after deserialization.
        /// </summary>
        protected IFacade _facade;
        private bool _isMeasurementLimitEnabled;
        private BoolValue _measurementLimitEnabledDisplay;
        private int _measurementLimit;
        private IntValue _measurementLimitDisplay;

        #region Constructors
        // ReSharper disable once VirtualMemberCallInConstructor
        // ReSharper disable once UnusedMember.Local
        protected ConstructionBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context)
        {
            // The keys must match those written in GetObjectData.
            info.GetValue("MeasurementLimitEnabled", out bool val0);
            info.GetValue("MeasurementsNeeded", out int val1);

            // Facade, Toy and Behavior stay null here until RestoreContext runs.
            _isMeasurementLimitEnabled = val0;
            _measurementLimit = val1;
        }

        #region Serialization
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only these two values are written; the facade, the construction and the behaviour
            // are not serialized.
            info.AddValue("MeasurementLimitEnabled", _isMeasurementLimitEnabled);
            info.AddValue("MeasurementsNeeded", _measurementLimit);
        }
        #endregion


        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        public ConstructionBehaviorSettingsViewModel(IFacade facade, Construction toy, TBehavior beh)
        {
            _facade = facade;
            Toy = toy;
            Behavior = beh;
            // beh must not be null, because its runtime type selects the limit setting.
            var setting = OverwriteSettingsProfile<ApplicationSettings>.Instance.MeasurementCountLimits.MeasurementLimitSettingForBehavior(beh.GetType());

            // With no matching setting, the limit starts disabled with a count of 0.
            _isMeasurementLimitEnabled = setting?.IsEnabled ?? false;
            _measurementLimit = setting?.MeasurementLimit ?? 0;
        }
        #endregion

        /// <summary>Gives a deserialized settings view model its facade, construction and behaviour again.</summary>
        public virtual void RestoreContext(IFacade facade, Construction toy, ConstructionBehavior beh)
        {
            _facade = facade;
            Toy = toy;
            // The as cast leaves Behavior null, rather than throwing, when beh is not a TBehavior.
            Behavior = beh as TBehavior;
        }

        #region Properties
        /// <summary>
        /// Set only by the constructor and by RestoreContext.
        /// </summary>
        protected TBehavior Behavior { get; private set; }

        public Construction Toy { get; private set; }

        /// <summary>
        /// Plain field access. The display's DataSource reads the same field, so a value set here
        /// appears on the next refresh.
        /// </summary>
        public bool IsMeasurementLimitEnabled
        {
            get => _isMeasurementLimitEnabled;
            set => _isMeasurementLimitEnabled = value;
        }

        [Property(Group.Inputs, order: 30, Composite = CompositeGroup.MeasurementLimit)]
        public BoolValue MeasurementLimitEnabledDisplay
        {
            get
            {
                // The checkbox is disabled for AutoFeatureBehavior, and a user change issues a
                // command for this one construction with the new value.
                if (_measurementLimitEnabledDisplay == null)
                    _measurementLimitEnabledDisplay = new BoolValue(() => Strings.Desired_Point_Count)
                    {
                        DataSource = () => _isMeasurementLimitEnabled,
                        OnUserChanged = () => new SetMeasurementLimitEnabledCommand(_facade, Toy.YieldList(), _measurementLimitEnabledDisplay.BuildingValue),
                        EnabledCheck = () => !(Behavior is AutoFeatureBehavior)
                    };
                return _measurementLimitEnabledDisplay;
            }
        }

        public int MeasurementLimit
        {
            get => _measurementLimit;
            set => _measurementLimit = value;
        }

        [Property(Group.Inputs, order: 30, Composite = CompositeGroup.MeasurementLimit)]
        public IntValue MeasurementLimitDisplay
        {
            get
            {
                // Shown only for single-point-with-axis methods and never below 0. It shows 0
                // whenever the construction's current behaviour is an AutoFeatureBehavior,
                // whatever count is stored.
                if (_measurementLimitDisplay == null)
                    _measurementLimitDisplay = new IntValue(() => _facade,
                        () => Strings.Desired_Point_Count)
                    {
                        MinValue = 0,
                        VisibilityCheck = () => Behavior.EvaluatesToMethod(ConstructionMethod.SinglePointWithAxis),
                        DataSource = () => Toy.Behavior is AutoFeatureBehavior ? 0 : _measurementLimit,
                        OnUserChanged = () => new SetMeasurementLimitCommand(_facade,
                            Toy.Yield(), _measurementLimitDisplay.BuildingValue)
                    };

                return _measurementLimitDisplay;
            }
        }
        #endregion Properties
    }
}
