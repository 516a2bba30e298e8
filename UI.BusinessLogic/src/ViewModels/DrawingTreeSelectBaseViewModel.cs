/*
 * Base for dialogs that show a selectable copy of a drawing tree, anchored to the first drawing
 * window. The constructor deep-clones the given root so selectable flags can be set per dialog
 * without touching the live tree. Subclasses decide for each node through IsSelectable and handle
 * the chosen items in ProcessSelectedItemsAndClose, which does nothing here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;

namespace UI.BusinessLogic.ViewModels
{
  public abstract class DrawingTreeSelectBaseViewModel : ViewBoss
  {
    public DrawingTreeSelectBaseViewModel(IFacade facade, CubbyViewModel rootCubbyViewModel) : base(
      new WindowParameters(
        null,
        true,
        IoC.GetInstance<IApplicationHelper>().FirstWindowOfType<IDrawingWindow>(),
        dismissOnScreenCaptured: true, canMaximize: true), null, true, false, true, false, facade)
    {
      // IsSelectable is abstract and is called during construction, so overrides run before the
      // subclass constructor body has set its own fields.
      RootClone = CloneCubbyViewModel(rootCubbyViewModel);
    }

    public CubbyViewModel RootClone { get; set; }

    public virtual string WindowName { get; }

    public virtual bool SelectMany => true;

    /// <summary>
    /// Recurses depth-first: each node gets a new wrapper around the same toy view model, and only
    /// children of type CubbyViewModel are copied.
    /// </summary>
    protected CubbyViewModel CloneCubbyViewModel(CubbyViewModel cubbyVmToClone)
    {
      var clonedTvm = new ToyViewModelWrapper(cubbyVmToClone.ToyViewModel);
      // The flag is computed once at clone time and is not re-evaluated later.
      clonedTvm.IsSelectable = IsSelectable(clonedTvm);

      var clone = new CubbyViewModel(cubbyVmToClone);

      clone.ToyViewModel = clonedTvm;

      foreach (var child in cubbyVmToClone.Children.OfType<CubbyViewModel>())
      {
        clone.Children.Add(CloneCubbyViewModel(child));
      }

      return clone;
    }

    protected abstract bool IsSelectable(ToyViewModelWrapper tvm);

    public virtual async Task ProcessSelectedItemsAndClose(List<ICubbyViewModel> selectedCubbyVms)
    {

    }
  }
}
