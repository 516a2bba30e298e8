/*
 * Exposes only the radial fit options of a paraboloid behavior, as one drillable bindable in the
 * geometry fit settings group, and leaves construction and serialization entirely to the base
 * class.
 */
#region Remarks

#endregion
#region Using


using System;
using System.Runtime.Serialization;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

#endregion

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    /// <summary>
    /// Settings panel for a paraboloid behavior; only radial fit options apply.
    /// </summary>
    [Serializable]
    public class ParaboloidBehaviorSettingsViewModel : GeometryBehaviorSettingsViewModel<ParaboloidBehavior>
    {
        #region Constructor/Cleanup

        /// <summary>
        /// Deserialization constructor; this type has no serialized fields, so the cached bindable
        /// is rebuilt after restore on first access.
        /// </summary>
        protected ParaboloidBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Runtime constructor; the radial bindable is not built here but on the first read of
        /// RadialSettings.
        /// </summary>
        public ParaboloidBehaviorSettingsViewModel(IFacade facade, Construction toy, ParaboloidBehavior beh) : base(facade, toy, beh)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null until the first read, after which every read returns this same instance.
        /// </summary>
        private RadialSettingsBindable _radialSettings;

        [Drillable(Group.Geomfit_Settings)]
        public RadialSettingsBindable RadialSettings
        {
            get
            {
                // Cached on first access; the delegate re-reads Radial each time so it follows the
                // current settings object.
                return _radialSettings ?? (_radialSettings = new RadialSettingsBindable(_facade, Toy, () => Behavior.TypedSettings.Radial));
            }
        }

        #endregion
    }
}
