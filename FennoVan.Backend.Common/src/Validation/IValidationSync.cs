/*
 * Single callback that takes the elapsed time as a TimeSpan.
 */
using System;

namespace FennoVan.Backend.Common.Validation
{
  public interface IValidationSync
  {
    void Update(TimeSpan elapsedTime);
  }
}
