namespace ZalviRio.Security
{
    /// <summary>
    /// Licence services of the kernel: activation, re-activation of the last licence, release.
    /// </summary>
    public interface IMLicenseStatic
    {
        MEActiveLicenseReturn ActiveLicense(string iLicenseServer, string iProductKey, ref MActiveLicenseInfo oInfo);

        int ActiveLastLicense();

        int ReleaseLicense();
    }

    /// <summary>
    /// Outcome of a licence activation.
    /// </summary>
    public enum MEActiveLicenseReturn
    {
        enumActiveLicenseReturnActivationOK = 0,
        enumActiveLicenseReturnNoLicenseFound = 1,
    }

    /// <summary>
    /// What the kernel reports about the licence it activated (empty when activation failed).
    /// </summary>
    public struct MActiveLicenseInfo
    {
    }
}
