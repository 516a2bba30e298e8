/*
 * Specializes the generic criteria detail for length values. Its factory makes each display value
 * a CriteriaLengthValue with no tooltip, which keeps the read-only flag it was created with across
 * refreshes.
 */
using System;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public class CriteriaDetailLength : CriteriaDetailViewModel<LengthValue, DisplayLength>
    {
        public CriteriaDetailLength(TolerancedCriteriaDouble criteria, ITolerancedCriteriaSet critSource, IFacade facade, ICriteria host, int startingIndex)
            : base(facade, criteria, critSource, host, startingIndex)
        {
        }

        /// <summary>
        /// Every value the base creates through this factory gets the caller's label and read-only
        /// flag but no tooltip.
        /// </summary>
        protected override LengthValue Factory(Func<string> label, bool isReadOnly)
        {
            return new CriteriaLengthValue(() => _facade, label, DisplayPropertyTooltip.None, isReadOnly);
        }
    }

    internal class CriteriaLengthValue : LengthValue
    {
        private readonly bool _readOnly;

        public CriteriaLengthValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip toolTip,
            bool readOnly = false)
            : base(facade, label, toolTip, readOnly)
        {
            _readOnly = readOnly;
        }

        /// <inheritdoc />
        protected override void OnRefresh()
        {
            base.OnRefresh();
            // Reapplied after the base refresh so the read-only state chosen at construction
            // holds, whatever base.OnRefresh set.
            IsReadOnly = _readOnly;
        }
    }


}
