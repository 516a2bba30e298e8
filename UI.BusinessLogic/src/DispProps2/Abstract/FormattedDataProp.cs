/*
 * Abstract DataProp base that also keeps a facade accessor and a pair of units, one for the data
 * source and one for the display.
 */
namespace UI.BusinessLogic.DispProps2.Abstract
{
    using System;
    using System.Collections.Generic;

    using GARSALIA.Data.Metrology;

    using UI.Interfaces.Data;

    public abstract class FormattedDataProp<TBldg, TUnitType, TBldgNullable> : DataProp<TBldg, TBldgNullable>
    {
        private readonly Func<IFacade> _facade;

        private readonly TUnitType _datasourceUnits;

        private readonly TUnitType _displayUnits;

        /// <summary>
        /// The list accessor is handed to the base as its target delegate.
        /// </summary>
        protected FormattedDataProp(Func<IFacade> facade, Func<List<object>> data, Func<TBldgNullable> dataSource, bool isReadOnly, TUnitType datasourceUnits, TUnitType displayUnits)
            : base(data, dataSource, isReadOnly)
        {
             _facade = facade;
             _datasourceUnits = datasourceUnits;
             _displayUnits = displayUnits;
        }
    }
}
