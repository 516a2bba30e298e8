/*
 * Base script wrapper for geometry construction behaviors, adding a nullable fit tolerance that is
 * read from and written to the behavior settings' maximum tolerance value.
 */
using System;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;

using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Behaviors;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;

namespace IN_UserScripts.Data
{
    /// <summary>
    /// Interfaces Geometry Behavior data class.
    /// </summary>
    public abstract class IN_GeomBehavior<TGeomConstructionBehaviorVm> : Base.IN_BehaviorTyped<TGeomConstructionBehaviorVm,IGeometryBehaviorSettingsViewModel>
        where TGeomConstructionBehaviorVm : IGeometryConstructionBehaviorViewModel
    {
        protected IN_GeomBehavior(TGeomConstructionBehaviorVm item,
            ConstructionBehavior beh) : base(item,beh)
        {
        }

        /// <summary>
        /// The max tolerance for the fit.
        /// </summary>
        /// <value>
        /// The tolerance.
        /// </value>
        [Parameter("The max tolerance for the fit.")]
        public double? ToleranceDouble
        {
            // Yields null if there is no wrapped object or the high tolerance is not a
            // LengthValue; otherwise it yields that value's display value.
            get { return ((this.Object?.Settings.EditMaxTolerance.EditToleranceDoubleVm.HighTolerance as LengthValue)?.DisplayValue.Value); }
            set
            {
                var val = this.Object?.Settings.EditMaxTolerance.EditToleranceDoubleVm.HighTolerance;
                {
                    // The new value is written as text through BindableText rather than assigned
                    // as a number. A high tolerance of any other type is left unchanged.
                    if(val is LengthValue lengthValue)
                        lengthValue.BindableText =
                            value.ToString();
                }
            }
        }
    }
}
