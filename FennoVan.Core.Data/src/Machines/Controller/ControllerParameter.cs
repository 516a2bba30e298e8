using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Machines.Controller
{
    /// <summary>
    ///     This class provide general configuration used to initialized tha Fennovan Controller
    /// </summary>
    [Serializable]
    public class ControllerParameter 
    {       
        /// <summary>
        ///     Percentage of speed program can run. Optional parameter; by default 1 or 100%
        /// </summary>
        public double ProgramOverride { get; set; } = 1;

        /// <summary>
        ///     Maximum and default translational velocity in mm/s for all motion controlled by the external
        ///     machine. Optional parameter. Default is 2000 mm/s.
        /// </summary>
        public double MaxLinVelocity { get; set; } = 2000;

        /// <summary>
        ///     Maximum and default translational acceleration in mm/s/s for all motion controlled by the external
        ///     robot. Optional parameter. Default is 10000 mm/s/s.
        /// </summary>
        public double MaxLinAcceleration { get; set; } = 10000;

        /// <summary>
        ///     Creates a new instance with the default values.
        /// </summary>
        public ControllerParameter()
        {
        }

        /// <summary>
        ///     Creates a new instance with the values of the given <see cref="ControllerParameter" />.
        /// </summary>
        /// <param name="parameters">The parameters to copy. If null, the default values are kept.</param>
        public ControllerParameter(ControllerParameter parameters)
        {
            // A null source leaves every property at its initializer default, so copying null
            // gives the same result as the parameterless constructor.
            if (parameters == null)
            {
                // Returning early skips all assignments below, so none of them needs its own null
                // check.
                return;
            }

            // The copy is taken property by property. A property added to this class must also be
            // added here, or copies will silently fall back to its default.
            ProgramOverride = parameters.ProgramOverride;
            LockExternals = parameters.LockExternals;
            LockForDrag = parameters.LockForDrag;
            ContinueOnCollision = parameters.ContinueOnCollision;
            MaxLinVelocity = parameters.MaxLinVelocity;
            // PluginId is assigned as is, so if it is a reference type both instances share the
            // same object.
            PluginId = parameters.PluginId;
            // The order of assignments does not matter here because none of these setters depends
            // on another property.
            MaxLinAcceleration = parameters.MaxLinAcceleration;
        }

        /// <summary>
        ///     This parameter defines a whether the user is allowed to change the program override or not while it is running.
        ///     Optional parameter. Default is false.
        /// </summary>
        public bool LockExternals { get; set; }

        /// <summary>
        ///     This parameter defines if it is allowed to drag a point while executing a program
        /// </summary>
        public bool LockForDrag { get; set; }

        /// <summary>
        ///     This parameter defines if the program should be continued on collision. Optional parameter, default is false.
        /// </summary>
        public bool ContinueOnCollision { get; set; }

        /// <summary>
        ///     This parameter defines the plugin of the machine.
        /// </summary>
        public PluginId PluginId { get; set; }

        /// <summary>
        ///     Returns a shallow copy of this <see cref="ControllerParameter" />
        /// </summary>
        /// <returns>An instance of a shallow copy</returns>
        // ReSharper disable once PossibleNullReferenceException
        public ControllerParameter Clone() => MemberwiseClone() as ControllerParameter;
    }
}
