/*
 * Physical toy view model contract with getters for normal and direction unit-vector display
 * values, a reverse-direction button value, and a LabelManager.
 */
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    public partial interface IPhysicalToyViewModel : IToyViewModel, IColorableToyViewModel
    {
        UnitVectorValue GetNormalDisplayProperty();
        ButtonValue GetReverseDirectionButtonValue();
        UnitVectorValue GetDirectionDisplayProperty();
        LabelManager LabelManager {get;}
    }
}
