/*
 * Settings panel model for a cone behaviour. On top of the geometry settings it adds only the
 * radial settings bindable, which is built on first access and bound to the behaviour's radial
 * settings through a lambda, so it always reads the current settings object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Mapping;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    [Serializable]
    public class ConeBehaviorSettingsViewModel : GeometryBehaviorSettingsViewModel<ConeBehavior>
    {
        /// <summary>
        /// Null until RadialSettings is first read, then kept for the life of the view model.
        /// </summary>
        private RadialSettingsBindable _radialSettings;

        #region Constructors
        // ReSharper disable once UnusedMember.Local
        protected ConeBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #region Serialization
        /// <summary>
        /// Holds no state of its own to store, so it only forwards to the base.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        #endregion


        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        public ConeBehaviorSettingsViewModel(IFacade facade, Construction toy, ConeBehavior beh) : base(facade, toy, beh)
        {
        }

#endregion

        #region Properties
        /// <summary>
        /// Radial settings determining how points/vectors are constructed to represent deviation.
        /// </summary>
        [Drillable(Group.Geomfit_Settings)]
        // ReSharper disable once ConvertToAutoPropertyWhenPossible
        public RadialSettingsBindable RadialSettings => _radialSettings ??
                          (_radialSettings = new RadialSettingsBindable(_facade, Toy, () => Behavior.TypedSettings.Radial));


        #endregion Properties
    }
}
