/*
 * Rename dialog that starts from a given text and lets the user edit it through a TextValue
 * wrapper. On Apply it passes the current text to the caller's callback before closing, while
 * Cancel closes without calling it. The title and the apply-button text come from delegates, so
 * they are read again on each access, and ApplyText is announced again on every processor refresh.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using Prism.Commands;
using UI.BusinessLogic.DisplayProperties;

namespace UI.BusinessLogic.ViewModels
{
  public class EditNameViewModel : ViewBoss
  {
    private readonly IFacade _facade;
    private readonly Func<string> _dialogTitle;
    private readonly Func<string> _applyButtonText;
    private string TextValue { get; set; }

    public EditNameViewModel(IFacade facade, Func<string> dialogTitle, Func<string> applyButtonText,string startingText,Action<string> onApplyNewName) 
      : base(new WindowParameters(null, true, null, dismissOnScreenCaptured: true, canMaximize: true))
    {
      _facade = facade;
      text = startingText;
      _dialogTitle = dialogTitle;
      _applyButtonText = applyButtonText;
      TextValue = startingText;
      _onApplyNewName = onApplyNewName;
    }

    private readonly Action<string> _onApplyNewName;
    private TextValue _name;
    private string text;

    [Refreshable]
    public ITextValue Name
    {
      get {
        if (_name == null)
        {
          // User edits run through SetPropertyOrFieldCommand, which targets the private text field
          // by name instead of assigning it directly; DataSource then reads the updated field.
          _name = new TextValue(() => _facade, () => "Preset Name")
          {
            DataSource = () => text,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade,this,nameof(text),_name.BuildingValue)
          };
        }

        return _name;
      }
    }
    public string ApplyText => _applyButtonText.Invoke();

    public ICommand Apply
    {
      get
      {
        return new DelegateCommand(() =>
        {
          // Passes the text field, which holds the starting text until an edit command updates it.
          _onApplyNewName.Invoke(text);
          ForceClose();
        });
      }
    }
    public ICommand Cancel
    {
      get
      {
        return new DelegateCommand(ForceClose);
      }
    }
    public override string Title => _dialogTitle.Invoke();

    public override void ProcessorRefresh()
    {
      base.ProcessorRefresh();
      RaisePropertyChanged(nameof(ApplyText));
    }
  }
}
