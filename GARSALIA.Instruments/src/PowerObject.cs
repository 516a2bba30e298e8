using System;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// Class that defines a power object that is associated with instruments
    /// </summary>
    [Serializable]
    public class PowerObject
    {
        /// <summary>
        /// The power level defaults to 100 and charging always starts off.
        /// </summary>
        public PowerObject(string name, PowerType powerType, double powerLevel = 100.0)
        {
            Name = name;
            PowerType = powerType;
            PowerLevel = powerLevel;
            IsCharging = false;
        }
        /// <summary>
        /// Set name
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            Name = name;
        }
        /// <summary>
        /// Set type
        /// </summary>
        /// <param name="type"></param>
        public void SetType(PowerType type)
        {
            PowerType = type;
        }
        /// <summary>
        /// Set level
        /// </summary>
        /// <param name="newPower"></param>
        public void SetPowerLevel(double newPower)
        {
            // No clamping is applied, so values above MaxPower or below zero are stored unchanged.
            PowerLevel = newPower;
        }
        /// <summary>
        /// Set charging state
        /// </summary>
        public void SetChargingStateOn()
        {
            // No method here clears the charging state, so once set it stays true for this object.
            IsCharging = true;
        }

        // The maximum power.
        private const int MaxPower = 100;

        /// <summary>
        /// This initializer runs before the constructor body, which always overwrites it with the
        /// powerLevel argument.
        /// </summary>
        public double PowerLevel { get; private set; } = MaxPower; // Current level of power

        /// <summary>
        /// Gets the name
        /// </summary>
        public string Name { get; private set; }      // Current name
        /// <summary>
        /// Gets the power type
        /// </summary>
        public PowerType PowerType { get; private set; }

        /// <summary>
        /// Gets the charging state
        /// </summary>
        public bool IsCharging { get; private set; }
    }
}
