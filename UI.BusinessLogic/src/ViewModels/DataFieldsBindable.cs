/*
 * Exposes a data-fields toy view model's custom fields to a view, with commands to add and remove
 * fields. CustomDataFields builds fresh BindableRtbCustomField wrappers on every read. Raising its
 * change notification after an add or a processor refresh therefore makes the view show the
 * current list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Reports;

namespace UI.BusinessLogic.ViewModels
{
  public class DataFieldsBindable : ViewModelBase
  {
    private readonly DataFieldsToyViewModel _toyVm;

    public DataFieldsBindable(DataFieldsToyViewModel vm) : base(true, true, true, true)
    {
      _toyVm = vm;
    }

    public IList<BindableRtbCustomField> CustomDataFields => BuildBindableDataFields(_toyVm.CustomFields.ToList());

    private List<BindableRtbCustomField> BuildBindableDataFields(IList<IRtbCustomField> list)
    {
      var rval = new List<BindableRtbCustomField>();
      foreach (var i in list)
      {
        // Each wrapper is given the owning toy as well as the field itself.
        rval.Add(new BindableRtbCustomField(Facade,_toyVm.Toy,i));
      }
      return rval;
    }

    public ICommand RemoveField
    {
      get
      {
        return new AsyncDelegateCommand<IRtbCustomField>(async (thingToRemove) =>
        {
          // The field to remove arrives as the command parameter and is removed through a command
          // run against the owning toy.
          var rm = new RemoveDataFieldCommand(Facade, _toyVm.Toy, thingToRemove);
          await rm.Run();
        });
      }
    }
    
    public ICommand AddField
    {
      get
      {
        return new AsyncDelegateCommand(async (_) =>
        {
          var vm = new AddCustomFieldViewModel(_toyVm.Facade);
          await vm.Show();
          // Raised only after the add dialog has been shown and awaited, so the rebuilt list
          // includes the new field.
          RaisePropertyChanged(nameof(CustomDataFields));
        });
      }
    }
    
    public override void ProcessorRefresh()
    {
      base.ProcessorRefresh();
      RaisePropertyChanged(nameof(CustomDataFields));
    }
  }
}
