using System.Threading.Tasks;

namespace UI.Interfaces.Managers
{
    /// <summary>
    /// An interface for describing services for managing product license keys.
    /// </summary>
    public interface ILicensingManager
    {
        /// <summary>
        /// Check if the product has a valid license.
        /// </summary>
        /// <param name="fennoVanConnected">If using FennoVan or not</param>
        Task<bool> CheckProductLicense(bool fennoVanConnected);
        
        /// <summary>
        /// Warn the software user of upcoming license expirations
        /// </summary>
        void WarnOfUpcomingExpirations();
    }
}
