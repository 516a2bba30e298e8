/*
 * Adds three lazily built bindables for geometry behaviours on top of the construction settings:
 * tolerance editing, fit-to-cloud settings and cloud extraction settings. The cloud extraction
 * settings are found by reflection on the behaviour's settings object, which looks first for a
 * property named TypedCloudExtractionSettings and then for one named CloudExtractionSettings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using static GARSALIA.Fitting.Geometry.CircleFit;
using UI.Injection;
using UI.Interfaces.Data;
using Prism.Events;
using UI.Settings;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    [Serializable]
    public class GeometryBehaviorSettingsViewModel<TBehavior> : ConstructionBehaviorSettingsViewModel<TBehavior>, IGeometryBehaviorSettingsViewModel
        where TBehavior : GeometryBehavior
    {
        /// <summary>
        /// Caches that stay null until a bindable is first built successfully.
        /// </summary>
        private EditLinearToleranceBindable _editTolerance;
        private GeometryConstructionFitToCloudSettingsBindable _fitToCloudSettings;
        private GeometryConstructionCloudExtractionSettingsBindable _cloudExtractionSettingsBindable;
        #region Constructors
        // ReSharper disable once VirtualMemberCallInConstructor
        // ReSharper disable once UnusedMember.Local
        protected GeometryBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }


        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        public GeometryBehaviorSettingsViewModel(IFacade facade, Construction toy, TBehavior beh) : base(facade, toy, beh)
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// When the construction has no tolerance, it returns null without caching, so a later read
        /// checks again and builds once a tolerance exists. Shown only for single-point or
        /// multiple-point methods with an axis.
        /// </summary>
        [Composite(CompositeGroup.ComparisonSummary, "ToleranceLabelLeft", 0, true)]
        [Drillable(Group.Geomfit_Settings)]
        public EditLinearToleranceBindable EditMaxTolerance =>
            _editTolerance ?? (Toy.GetToleranceFromToy() == null 
                ? null 
                : (_editTolerance = new EditLinearToleranceBindable(_facade,
                new EditToleranceHelper(
                    Toy,
                    (toy) => toy.GetToleranceFromToy(),
                    (toy, newTol) => toy.SetToleranceDoubleForToy(newTol)))
                {
                    VisibilityCheck = () => Behavior.EvaluatesToMethod(ConstructionMethod.SinglePointWithAxis) || Behavior.EvaluatesToMethod(ConstructionMethod.MultiplePointWithAxis)
                }));

        /// <summary>
        /// A null result is not kept, so each read repeats the GeometryConstruction type test until
        /// it succeeds.
        /// </summary>
        [Drillable(Group.None)]
        public GeometryConstructionFitToCloudSettingsBindable FitToCloudSettings => _fitToCloudSettings ??
                     (_fitToCloudSettings =
                        Toy is GeometryConstruction construct
                            ? new GeometryConstructionFitToCloudSettingsBindable(_facade, construct)
                            : null);



        /// <summary>
        /// Found by reflection on every read; each is null when the settings type has no public
        /// property of that name.
        /// </summary>
        public PropertyInfo CloudExtractionSettingsProperty => Behavior.Settings.GetType().GetProperty(nameof(CloudExtractionSettings));
        public PropertyInfo TypedCloudExtractionSettingsProperty => Behavior.Settings.GetType().GetProperty("TypedCloudExtractionSettings");


        public GeometryConstructionCloudExtractionSettings CloudExtractionSettings
        {
            get
            {
                // The typed property wins. If it exists but holds some other type, the result is
                // null, with no fallback to the untyped property.
                if (TypedCloudExtractionSettingsProperty != null)
                {
                    return TypedCloudExtractionSettingsProperty.GetValue(Behavior.Settings) as
                      GeometryConstructionCloudExtractionSettings;
                }


                return CloudExtractionSettingsProperty != null ? CloudExtractionSettingsProperty.GetValue(Behavior.Settings) as GeometryConstructionCloudExtractionSettings : null;
            }
        }
        
        /// <summary>
        /// Built only when cloud extraction settings are found; if Toy is not a
        /// GeometryConstruction, the bindable receives null.
        /// </summary>
        [Drillable(Group.None)]
        public virtual IGeometryConstructionCloudExtractionSettingsBindable CloudExtractionSettingsBindable =>
            _cloudExtractionSettingsBindable
            ?? (CloudExtractionSettings != null ? _cloudExtractionSettingsBindable = new GeometryConstructionCloudExtractionSettingsBindable(_facade, Toy as GeometryConstruction) : null);

        #endregion Properties
    }
}
