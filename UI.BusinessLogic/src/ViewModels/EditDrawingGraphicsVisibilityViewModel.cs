/*
 * Dialog for switching which items of a drawing are visible, working over a clone of the drawing's
 * filter tree. Each visibility change runs as its own command inside an OperationGrouper, so Apply
 * commits the group and Cancel or a user cancel rolls it back. A refresh subscription re-raises
 * the drawing view model's change notification so bindings update, and it is disposed with the
 * dialog. A semaphore makes overlapping toggles run one after another.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using System;
using System.Threading;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Prompting;
using UI.BusinessLogic.Facade;

namespace UI.BusinessLogic.ViewModels
{
  public class EditDrawingGraphicsVisibilityViewModel : DrawingTreeSelectBaseViewModel
  {
    public DrawingGraphicalBaseToyViewModel DrawingGraphicalBaseToyVm { get; set; }

    public ObservableCollection<object> SelectedItems { get; set; } = new ObservableCollection<object>();
    /// <summary>
    /// An initial count of 1 lets only one async toggle run at a time.
    /// </summary>
    private readonly SemaphoreSlim _visChangeWaiterSempahore = new SemaphoreSlim(1);

    private readonly OperationGrouper _operationGrouper;
    private readonly IDisposable _drawingRefreshedToken;

    public EditDrawingGraphicsVisibilityViewModel(IFacade facade, DrawingGraphicalBaseToyViewModel drawingGraphicalBaseToyViewModel) : base(facade, drawingGraphicalBaseToyViewModel.RootCubbyVmForFilter)
    {
      DrawingGraphicalBaseToyVm = drawingGraphicalBaseToyViewModel;
      _operationGrouper = new OperationGrouper(facade, Strings.Edit_Visible_Items);
      // The registration token is kept so OnDispose can unregister the handler.
      _drawingRefreshedToken = DrawingGraphicalBaseToyVm.EventManager.Register(ToyVmEvent.Refresh,
        () => { RaisePropertyChanged(nameof(DrawingGraphicalBaseToyVm)); });
    }

    protected override void OnDispose()
    {
      _drawingRefreshedToken.Dispose();
      base.OnDispose();
    }

    protected override bool IsSelectable(ToyViewModelWrapper tvm)
    {
      // Every node in the cloned tree can be selected.
      return true;
    }

    public Prism.Commands.DelegateCommand<ICubbyViewModel> ChangeVisibilityCommand
    {
      get
      {
        return new Prism.Commands.DelegateCommand<ICubbyViewModel>(async (cub) =>
        {
          await _visChangeWaiterSempahore.WaitAsync();

          VisibilityState newVisibility;
          // The clicked item's current state decides the new state for the whole batch, so a mix
          // of visible and hidden selected items all end up the same.
          var visForQueriedCub = DrawingGraphicalBaseToyVm.VisibilityStateForToyVm(cub.ToyViewModel,out var _);
          switch (visForQueriedCub)
          {
            // Example: clicking a partially visible item hides it and every selected item.
            case VisibilityState.Visible:
            case VisibilityState.PartiallyVisible:
              newVisibility = VisibilityState.Hidden;
              break;
            case VisibilityState.Hidden:
            case VisibilityState.AncestorHidden:
              newVisibility = VisibilityState.Visible;
              break;
            // Any other state falls back to showing the items.
            default:
              newVisibility = VisibilityState.Visible;
              break;
          }

          // The batch is the current selection plus the clicked item, which is added only if it is
          // not already selected so it is not sent twice.
          var tvms = SelectedItems.OfType<CubbyViewModel>().Select(cvm => (ToyViewModelWrapper)cvm.ToyViewModel).ToList();

          if (!tvms.Contains(cub.ToyViewModel))
            tvms.Add((ToyViewModelWrapper)cub.ToyViewModel);

          var command = new SetDrawingGraphicsVisibilityCommand(Facade, DrawingGraphicalBaseToyVm, tvms, newVisibility);
          await command.Run();
          _visChangeWaiterSempahore.Release();
        });
      }
    }

    public ICommand Apply
    {
      get
      {
        return new AsyncDelegateCommand<object>(async (_) =>
        {
          // Commits the grouped visibility commands before the window closes.
          await _operationGrouper.Accept(true, true);
          ForceClose();
        });
      }
    }

    public ICommand Cancel
    {
      get
      {
        return new AsyncDelegateCommand(async (_) =>
        {
          //change visibilities back to what they were
          await CancelChanges();
          ForceClose();
        });
      }
    }

    public override void OnUserCanceled()
    {
      // Task.Run does not await the rollback, so base.OnUserCanceled can run before the rollback
      // finishes.
      Task.Run(async () => await CancelChanges());
      base.OnUserCanceled();
    }

    private async Task CancelChanges()
    {
      await _operationGrouper.CancelChanges();
    }
  }
}
