/*
 * Gathers parent toys, then collects the view models of those toys and their ancestors. The walk
 * climbs only through toys that are drillable containers. A null toy is ignored, and duplicates
 * collapse in the hash sets.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  public class NonAffectedParentsRefresher
  {
    private readonly HashSet<Toy> _parentToys = new HashSet<Toy>();

    public void AddPotentialNonAffectedParent(Toy parentToy)
    {
      if (parentToy == null)
        return;

      _parentToys.Add(parentToy);
    }

    public IEnumerable<IToyViewModel> WalkUpAndCollectViewModelsUntilNotDrillableAnymore(IFacade facade)
    {
      var nonAffectedParentVms = new HashSet<IToyViewModel>();
      _parentToys.ForEach(toy => WalkUp(toy));
      return nonAffectedParentVms;

      void WalkUp(Toy toy, RecursionSafety circularSafety = null)
      {
        if (toy == null || toy is RootToy)
          return;

        if (circularSafety == null)
          circularSafety = new RecursionSafety();
        // A toy met again on this walk stops the recursion, which breaks cycles among holders.
        if (circularSafety.HaveBeenHereBefore(toy))
          return; // break the circ ref loop

        circularSafety.Push(toy);

        if (facade.ViewModelForToy(toy) is IToyViewModel parentVm)
          nonAffectedParentVms.Add(parentVm);

        // A toy that is not drillable still has its own view model collected, but the walk goes no
        // higher from it.
        if (!(toy is IDrillableContainer))
          return;

        foreach (var drillCubby in toy.GetWhoHoldsMe())
        {
          var parentToy = drillCubby.GetParent()?.GetToy();
          WalkUp(parentToy, circularSafety);
        }

        circularSafety.Pop();
      }
    }
    
  }
}
