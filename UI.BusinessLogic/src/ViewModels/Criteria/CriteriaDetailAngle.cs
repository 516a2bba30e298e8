/*
 * Provides the angle form of the criteria detail view model: the constructor passes its arguments
 * on to the generic base, reordered with the facade first, and Factory makes each editor a
 * CriteriaAngleValue with no tooltip. That value stores its read-only flag and reasserts it after
 * each base refresh.
 */
using System;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public class CriteriaDetailAngle : CriteriaDetailViewModel<AngleValue, DisplayAngle>
    {
        public CriteriaDetailAngle(TolerancedCriteriaDouble criteria, ITolerancedCriteriaSet critSource, IFacade facade, ICriteria host, int startingIndex)
            : base(facade, criteria, critSource, host, startingIndex)
        {
        }

        protected override AngleValue Factory(Func<string> label, bool isReadOnly)
        {
            // The facade goes in as a lambda over _facade, so the value reads the field when it
            // calls it, not when it is created.
            return new CriteriaAngleValue(() => _facade, label, DisplayPropertyTooltip.None, isReadOnly);
        }
    }

    internal class CriteriaAngleValue : AngleValue
    {
        private bool _readOnly;
        public CriteriaAngleValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip toolTip, bool readOnly = false) 
            : base(facade, label, toolTip, readOnly)
        {
            _readOnly = readOnly;
        }

       /// <summary>
       /// The base refresh may recompute IsReadOnly, so the flag given at construction is put back
       /// after it to keep the editor locked as created.
       /// </summary>
       protected override void OnRefresh()
        {
            base.OnRefresh();
            IsReadOnly = _readOnly;
        }

    }
}
