/*
 * View model for a point construction that sits in an input bucket under a comparison toy, which
 * is the case IsSurfaceComparisonPoint checks. It drops the construction-method and geometry-type
 * choices and adds criteria support. The active criteria settings are serialized under one key; on
 * the first read they otherwise fall back to the default criteria of the construction behavior
 * view model. Tolerance checks go to a CriteriaSetViewModel that is built lazily, uses this object
 * as its ICriteria source, and is disposed with this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.Localization;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Settings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class SurfaceComparisonPointViewModel: ConstructionToyViewModel, ICriteria 

    {
        private const string ActiveCriteriaSettingsKey = "ActiveCriteriaSettings";

        protected SurfaceComparisonPointViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads back the dictionary that GetObjectData wrote under the same key.
            info.GetValue(ActiveCriteriaSettingsKey, out _activeCriteriaSettings);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The field is written, not the property, so defaults that were never read are stored
            // as null and rebuilt from the behavior after loading.
            info.AddValue(ActiveCriteriaSettingsKey, _activeCriteriaSettings);
            base.GetObjectData(info, context);
        }

        public SurfaceComparisonPointViewModel(GeometryConstruction toy, IFacade facade) : base(toy, facade)
        {
        }
        
        public override string IconResource => "SurfacePointIcon";

        /// <summary>
        /// True only for a point-behavior construction whose parent is an input bucket whose own
        /// parent is a comparison toy. A point placed directly under a comparison toy returns
        /// false.
        /// </summary>
        public static bool IsSurfaceComparisonPoint(GeometryConstruction geomCon) => 
            geomCon.Behavior is PointBehavior && geomCon.GetParent() is InputBucket surfaceBucket &&
            surfaceBucket.GetParent() is ComparisonToy;

        /// <summary>
        /// Both return null, so this view model exposes neither bindable.
        /// </summary>
        public override ConstructionMethodsBindable ConstructionMethodsBindable => null;
        public override SelectableValue<SwappableBehavior> GeometryType => null;

        protected override void OnDispose()
        {
            _criteria?.Dispose();
            base.OnDispose();
        }

        #region Criteria
        public List<GARSALIA.Data.Metrology.Criteria.Type> CriteriaTypesToHide() => CritToHide;
        GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> _activeCriteriaSettings;
        /// <summary>
        /// On the first read this falls back to the behavior view model's defaults. If that view
        /// model is null, the field stays null and the fallback is tried again on the next read.
        /// </summary>
        public GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> ActiveCriteriaSettings =>
            _activeCriteriaSettings ??
            (_activeCriteriaSettings = ConstructionBehaviorViewModel?.GetDefaultCriteria());

        /// <summary>
        /// This list is shared by every instance and returned as-is by CriteriaTypesToHide; only
        /// CircularityLocAll is hidden.
        /// </summary>
        static readonly List<GARSALIA.Data.Metrology.Criteria.Type> CritToHide = new List<GARSALIA.Data.Metrology.Criteria.Type>(){GARSALIA.Data.Metrology.Criteria.Type.CircularityLocAll};

        public ITolerancedCriteriaSet CriteriaSource => Toy;
        
        private CriteriaSetViewModel _criteria;

        [Refreshable]
        public ICriteriaSetViewModel Criteria => _criteria ?? (_criteria = new CriteriaSetViewModel(this,Facade));

        public bool SupportsGdtChecks => true;
        protected override bool InTolerance()
        {
            // The criteria set decides whether the point is in tolerance, and reading Criteria
            // builds that set on the first call.
            return Criteria.InTolerance();
        }

        protected override bool HasTolerance()
        {
            // This is false when the toy has no tolerance collection or that collection is empty.
            return Toy.CriteriaTolerances?.Any() ?? false;
        }
        /// <summary>
        /// This reads through to the construction behavior on every access and is not cached.
        /// </summary>
        public NominalOverrideSet CriteriaNominalOverrides => ConstructionBehaviorViewModel.ConstructionBehavior.CriteriaNominalOverrides;

        #region MultiCriteria
        /// <summary>
        /// This calls GetShowCriteriaSetButtonValue on every read; no field caches the result.
        /// </summary>
        [Property(hide: true, PreferedTemplate = "ButtonNoLabel", Intersectable = true, Order = 20)]
        public virtual MultiCriteriaButtonValue ShowCriteriaSet => GetShowCriteriaSetButtonValue();
        #endregion
       #endregion
    }
}
