/*
 * Exposes an ellipse behavior's fit settings to the UI as two lazily created drill-down groups,
 * one for radial and one for planar settings. Each getter creates its bindable once and caches it.
 * The bindable fetches the current Radial or Planar object through a lambda on each access instead
 * of holding a reference to it. Serialization support only forwards to the base class.
 */
#region Remarks

#endregion
#region Using


using System;
using System.Runtime.Serialization;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

#endregion

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    [Serializable]
    public class EllipseBehaviorSettingsViewModel :
        GeometryBehaviorSettingsViewModel<EllipseBehavior>
    {
        #region Constructor/Cleanup

        protected EllipseBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public EllipseBehaviorSettingsViewModel(IFacade facade, Construction toy, EllipseBehavior beh) : base(facade, toy, beh)
        {
        }

        #endregion

        #region Properties

        private RadialSettingsBindable _radialSettings;

        [Drillable(Group.Geomfit_Settings)]
        public RadialSettingsBindable RadialSettings
        {
            get
            {
                // The ?? with assignment builds the bindable on the first read and returns that
                // same instance on every later read.
                return _radialSettings ?? (_radialSettings = new RadialSettingsBindable(_facade, Toy, () => Behavior.TypedSettings.Radial));
            }
        }

        private PlanarSettingsBindable _planarSettings;

        [Drillable(Group.Geomfit_Settings)]
        public PlanarSettingsBindable PlanarSettings
        {
            get
            {
                // Unlike the radial group, this one takes its facade from Toy.GetFacade() rather
                // than the _facade field.
                return _planarSettings ?? (_planarSettings = new PlanarSettingsBindable(Toy.GetFacade(), Toy, () => Behavior.TypedSettings.Planar));
            }
        }

        #endregion
    }
}
