/*
 * Presents one power object of an instrument: level, charging state, battery fault and a two-line
 * caption from its name and power type. ProcessorRefresh raises changes for these derived values
 * so bindings read the object again.
 */
using System;
using GARSALIA.Instruments;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class PowerObjectWrapper : RefreshableVmBase
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Called on every read of InstrumentName, so the name is never cached.
        /// </summary>
        private readonly Func<ITextValue> _instrumentsName;

        public PowerObject PowerObject { get; }

        public PowerObjectWrapper(IFacade facade, PowerObject powerObject, Func<ITextValue> instrumentsName)
        {
            _facade = facade;
            PowerObject = powerObject;
            _instrumentsName = instrumentsName;
        }

        public double PowerLevel => PowerObject.PowerLevel;

        public bool IsCharging => PowerObject.IsCharging;

        /// <summary>
        /// True only for BatteryProblem; other types, including Battery, give false.
        /// </summary>
        public bool HasBatteryProblem => PowerObject.PowerType == PowerType.BatteryProblem;

        /// <summary>
        /// First line is the translated object name, second line depends on PowerType. Battery puts
        /// the level into BatteryPower___0_ and wraps that in _0__; BatteryProblem puts the Error
        /// text where the level would go. Any other type leaves the second line empty.
        /// </summary>
        public string Name
        {
            get
            {
                string ret = PowerObject.Name.Translate();
                ret += "\n";

                switch (PowerObject.PowerType)
                {
                    case PowerType.Battery:
                        ret += string.Format(Strings._0__, string.Format(Strings.BatteryPower___0_, PowerObject.PowerLevel));
                        break;
                    case PowerType.BatteryProblem:
                        ret += string.Format(Strings.BatteryPower___0_, Strings.Error);
                        break;
                    case PowerType.PowerOverEthernet:
                        ret += Strings.Power_Over_Ethernet;
                        break;
                    case PowerType.Mains:
                        ret += Strings.Mains_Power;
                        break;
                }

                return ret;
            }
        }

        [Refreshable]
        public ITextValue InstrumentName => _instrumentsName();

        /// <summary>
        /// These four properties have no Refreshable attribute, so their changes are raised here.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(PowerLevel));
            RaisePropertyChanged(nameof(IsCharging));
            RaisePropertyChanged(nameof(HasBatteryProblem));
            RaisePropertyChanged(nameof(Name));
        }
    }
}
