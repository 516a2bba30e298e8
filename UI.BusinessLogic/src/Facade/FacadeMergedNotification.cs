/*
 * A building change notification that carries the set of toy view models affected by a facade
 * merge.
 */
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  public class FacadeMergedNotification : BuildingChangeNotification
  {
    public FacadeMergedNotification(HashSet<IToyViewModel> mergedToyVms)
    {
      MergedToyViewModels = mergedToyVms;
    }

    public HashSet<IToyViewModel> MergedToyViewModels { get; }
  }
}
