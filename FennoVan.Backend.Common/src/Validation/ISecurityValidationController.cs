/*
 * Validation-side security controller that answers whether a given machine may execute.
 */
using FennoVan.Backend.Common.Controller;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Common.Validation
{
    public interface ISecurityValidationController : IMachineController
    {
        bool CanExecute(BfKey machineId);
    }
}
