/*
 * Sets the cross-section criteria value on several GDT checks and restores the earlier values on
 * undo, refreshing the GDT bucket after each. Each non-null value written is also stored as the
 * overwrite settings profile's cross-section tolerance, and the profile is saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Commands
{
    public class SetGDTCrossSectionCriteriaToleranceCommand : GDTCommandBase
    {
        public override string Description { get; set; }

        private readonly double _newValue;

        /// <summary>
        /// Nullable because a check may have no value. Restoring null writes null to the check but
        /// leaves the profile as it was.
        /// </summary>
        private Dictionary<GDTCheckToy, double?> _previousValues;

        public SetGDTCrossSectionCriteriaToleranceCommand(
            IFacade facade,
            IList<GDTCheckToy> checkToys,
            double newValue ) :
            base(
                facade,
                checkToys )
        {
            _newValue = newValue;
        }

        private void SetValue(
            GDTCheckToy checkToy,
            double? newValue )
        {
            // During Undo, the profile ends up holding whichever non-null previous value is
            // written last, which is not necessarily its value before Do.
            GDTSettings.SetCrossSectionCriteriaValue( checkToy, newValue );
            if ( newValue.HasValue )
            {
                OverwriteSettingsProfile<GDTSettings>.Instance.CrossSectionCriteriaTolerance = newValue.Value;
                OverwriteSettingsProfile<GDTSettings>.Save();
            }
        }

        public override async Task Do()
        {
            _previousValues = CheckToys.ToDictionary( c => c, GDTSettings.GetCrossSectionCriteriaValue );
            CheckToys.ForEach( c => SetValue( c, _newValue ) );

            await UpdateGDTBucket();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach( c => SetValue( c.Key, c.Value ) );

            await UpdateGDTBucket();
        }
    }
}
