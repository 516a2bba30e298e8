/*
 * Holds the cubbies currently copied or cut, and for a cut marks each cubby's tree view model as
 * InCut. SetContent unmarks the previous cut set, replaces the contents and marks the new set if
 * it came from a cut. ClearClipboard and RemoveCutMarkers undo those marks, and OnCubbiesRemoved
 * drops cubbies that were deleted elsewhere.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  public class ClipboardBucket : IClipboardBucket
  {
    private readonly IFacade _facade;

    public GarsaliaThreadSafeList<Cubby> Contents { get; } = new GarsaliaThreadSafeList<Cubby>();

    public ClipboardBucket(IFacade facade)
    {
      _facade = facade;
    }

    public bool HasData => Contents.Any();

    public bool FromCut { get; private set; }

    public void SetContent(IEnumerable<Cubby> cubbies, bool fromCut)
    {
      // Unmark the old cut set while Contents still holds it; after Clear those nodes could no
      // longer be found and would keep InCut true.
      RemoveCutMarkers();

      Contents.Clear();
      Contents.AddRange(cubbies);
      FromCut = fromCut;

      if (FromCut)
        SetInCutFlag(Contents, true);
    }

    public int OnCubbiesRemoved(IEnumerable<Cubby> cubbies)
    {
      return Contents?.RemoveAll(c => cubbies.Contains(c)) ?? 0;
    }

    private void SetInCutFlag(IEnumerable<Cubby> cubbies, bool newValue)
    {
      foreach (var cubby in cubbies)
      {
        // Cubbies with no view model, or one that is not an IDataTreeNode, are skipped.
        if (_facade.ViewModelForCubby(cubby) is IDataTreeNode cubbyVm)
          cubbyVm.InCut = newValue;
      }
    }

    public void ClearClipboard()
    {
      RemoveCutMarkers();
      Contents.Clear();
    }

    public void RemoveCutMarkers()
    {
      if (FromCut)
      {
        SetInCutFlag(Contents, false);
        FromCut = false;
      }
    }
  }
}
