/*
 * Point group measurement contract combining linear tolerance, toy view model and toy exposure,
 * adding an instrument reference and measurement cycles.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    
    public interface IPointGroupMeasurementViewModel : IHaveLinearToleranceValue, IToyViewModel, IExposeToy
    {
        IInstrumentToyViewModel InstrumentReference { get; }
        MeasurementCyclesBindable MeasurementCycleViewModels { get; }
    }
}
