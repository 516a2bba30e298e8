/*
 * Reports cloud operations as blocked only when the licensing service resolves and says so; if the
 * container returns null, the answer is false.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Licensing;
using UI.Injection;

namespace UI.BusinessLogic.Managers
{
    public class EntitlementManager : IEntitlement
    {
        public bool IsBlockingCloudOperations => IoC.Current.Container.GetInstance<IGarsaliaLicensing>()?.IsGarsaliaBlockCloud() ?? false;
    }
}
