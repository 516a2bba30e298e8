/*
 * Adds a settable DrawDirection flag to the toy view model contract.
 */
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    public interface IDirectionalToyViewModel : IToyViewModel
    {
        bool DrawDirection { get; set; }
    }
}
