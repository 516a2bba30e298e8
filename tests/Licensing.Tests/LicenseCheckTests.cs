/*
 * Checks how the licence wrapper behaves in a test host that lacks its native licence library.
 * Initialising it fails with a fixed message. Both offline activation steps refuse with an
 * exception carrying a valid error code, and no expiration date is set.
 */
using GARSALIA.Core;
using GARSALIA.Licensing;
using Xunit;

namespace Licensing.Tests
{
  public class LicenseCheckTests
  {
    /// <summary>
    /// A new wrapper for each test, built on a translation test double, so no state is carried
    /// between tests.
    /// </summary>
    private static NalpeironLicenseWrapper NewWrapper() => new NalpeironLicenseWrapper(new TranslateTestDouble());

    [Fact]
    public void CheckAndInitLibrary_RefusesWithoutTheLicenceLibrary()
    {
      var ex = Assert.Throws<GarsaliaLicenseException>(() => NewWrapper().CheckAndInitLibrary());
      // Matches the exact message text, so rewording that message breaks this test.
      Assert.Equal("License DLL Not Found!", ex.Message);
    }

    [Fact]
    public void OfflineActivation_WithAKey_IsRefused()
    {
      var wrapper = NewWrapper();
      var request = Assert.Throws<GarsaliaLicenseException>(() =>
        wrapper.GarsaliaGenerateOfflineLicenseActivationCertificate("ABCD1234", "<clientinfo/>"));
      var import = Assert.Throws<GarsaliaLicenseException>(() =>
        wrapper.GarsaliaActivateOfflineCertificate("ABCD1234", "certificate"));

      // Both refusals must carry a recognised error code, not just any exception.
      Assert.True(request.IsValidErrorCode());
      Assert.True(import.IsValidErrorCode());
      // A refused offline activation leaves the expiration date unset.
      Assert.Null(wrapper.ExpirationDate);
    }
  }
}
