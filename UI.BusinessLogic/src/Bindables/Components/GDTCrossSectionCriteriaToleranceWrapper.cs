/*
 * Exposes one editable cross-section tolerance length shared by the selected GD&T checks. An edit
 * runs a command over all of the checks. The field is shown only when every check has
 * cross-section criteria, and enabled only when each check allows them under the profile's
 * evaluation method.
 */
using System;
using System.Linq;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class GDTCrossSectionCriteriaToleranceWrapper : NonDimensionRefreshableGDTBase
    {
        private LengthValue _crossSectionCriteriaTolerance;

        public GDTCrossSectionCriteriaToleranceWrapper(IFacade facade, Func<System.Collections.Generic.IList<GDTCheckToy>> getChecks, Action refreshParent) : base(refreshParent, facade, getChecks)
        {
        }

        /// <summary>
        /// Built once and cached. When the checks' values disagree, the data source yields null and
        /// the value is flagged as representing different values. The lambdas run only after the
        /// initializer finishes, so they see the field already assigned.
        /// </summary>
        [Refreshable]
        public LengthValue CrossSectionCriteriaTolerance => 
            _crossSectionCriteriaTolerance ?? (_crossSectionCriteriaTolerance = new SimplifiedMultiLengthValue(() => Facade, () => Strings.Cross_Section_Tolerance, DisplayPropertyTooltip.None)
            {
                DataSource = () => GetDataSourceAndCheckDiffValues(CheckToys.Select(GDTSettings.GetCrossSectionCriteriaValue), _crossSectionCriteriaTolerance),
                CommandWhenChanged = val => new SetGDTCrossSectionCriteriaToleranceCommand(Facade, _getChecks(), val),
                EnabledCheck = () => CheckToys.Any() && CheckToys.All(c => c.IsCrossSectionCriteriaValidForEvaluationMethod(Facade.Settings.GDTProfile.GDTEvaluationMethod)),
                VisibilityCheck = () => CheckToys.Any() && CheckToys.All(c => c.HasCrossSectionCriteria)
            });
    }
}
