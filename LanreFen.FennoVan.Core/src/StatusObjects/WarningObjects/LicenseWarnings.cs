/*
 * General-category license warnings with no key. One signals that no license is active. The other
 * carries the remaining time before expiry, overrides PopMessage to return true and lets that time
 * be changed after construction.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class NoActiveLicenseWarning : Warning
  {
    public NoActiveLicenseWarning() : base(null, Category.General)
    {
    }
  }

  [Serializable]
  public class LicenseExpirationWarning : Warning
  {
    public LicenseExpirationWarning(TimeSpan timeTillExpiration) : base(null, Category.General)
    {
      TimeTillExpiration = timeTillExpiration;
    }

    public override bool PopMessage { get { return true; } }
    public TimeSpan TimeTillExpiration { get; set; }
  }
}
