/*
 * Wraps an editable tolerance view model in a dialog whose edits are committed or rolled back as
 * one operation. Load creates the OperationGrouper once and runs SetMaxErrorOutOfToleranceCommand
 * for the current tolerance. Accept is enabled only while every refreshable length and angle value
 * holds valid text; it commits the group and closes. Cancel and a user cancel roll the group back.
 * Load must run before Accept or a cancel, because both use the grouper it creates.
 */
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.UI;
using GARSALIA.Core;
using Prism.Commands;

namespace UI.BusinessLogic.ViewModels
{
  public class EditToleranceDialogViewModel : ViewBoss
  {

    private readonly IFacade _facade;

    public IEditToleranceDoubleViewModel EditToleranceDoubleVm { get; }

    public EditToleranceDialogViewModel(IFacade facade, IEditToleranceDoubleViewModel editToleranceDoubleVm) : base(new WindowParameters(null, true, null, dismissOnScreenCaptured: true, canMaximize: true))
    {
      EditToleranceDoubleVm = editToleranceDoubleVm;
      _facade = facade;
    }

    /// <summary>
    /// Returns the facade passed to the constructor, since this constructor hands the base class no
    /// facade.
    /// </summary>
    public override IFacade Facade
    {
      get { return _facade; }
    }

    private OperationGrouper _operationGrouper;

    public override void Load(IGarsaliaWindow window = null)
    {
      base.Load(window);

      // Guarded so a repeated Load keeps the same group; the sample ToleranceDouble(1) only
      // supplies the group's description, and the callback refreshes the inner view model.
      if (_operationGrouper == null)
        _operationGrouper = new OperationGrouper(Facade,
          EditToleranceDoubleVm.GetSetToleranceCommand(new ToleranceDouble(1)).Description, true, () =>
          {
            EditToleranceDoubleVm.ProcessorRefresh();
          });

      var c = new SetMaxErrorOutOfToleranceCommand(Facade, EditToleranceDoubleVm.EditToleranceHelpers, EditToleranceDoubleVm.Tolerance, false);
      // Run is not awaited, so Load can return while the command is still running.
      c.Run();
    }

    public ICommand SetSymmetricValue
    {
      get
      {
        return new DelegateCommand(() => EditToleranceDoubleVm.GetSetSymmetricCommand().Run());
      }
    }

    public ICommand Accept
    {
      get
      {
        // Closing waits for the grouped changes to be accepted first.
        return new DelegateCommand(async () =>
        {
          await _operationGrouper.Accept();
          ForceClose();
        }, () => GetRefreshables.OfType<LengthValue>().All(d => !d.DisplayValueIsInvalid) &&
                 GetRefreshables.OfType<AngleValue>().All(d => !d.DisplayValueIsInvalid));
      }
    }
    public ICommand Cancel
    {
      get
      {
        return new DelegateCommand(() =>
        {
          OnUserCanceled();
          ForceClose();
        });
      }
    }

    public override void OnUserCanceled()
    {
      // Rolls back every change made through the group since Load.
      _operationGrouper.CancelChanges();
      base.OnUserCanceled();
    }

    public override string Title => Strings.Edit_Tolerance;
    public override string MatchingViewOverride => "EditToleranceDoubleView";
  }
}
