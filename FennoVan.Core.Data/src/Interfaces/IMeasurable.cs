/*
 * Contract for items that have input keys and a nullable validity flag.
 */
using System.Collections.Generic;

using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Interfaces
{
  public interface IMeasurable
  {
    bool? IsValid { set; get; }

    List<BfKey> Inputs { get; set; }
  }
}
