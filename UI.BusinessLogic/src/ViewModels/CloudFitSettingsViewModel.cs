/*
 * Holds one outlier-rejection tolerance for a dialog and records whether the user confirmed it.
 * The ToleranceValue wrapper reads and writes the plain Tolerance property. The OK command is
 * enabled only while that wrapper's displayed text is valid. Clicking it sets DialogResult to Ok
 * before closing, so any other way of closing leaves the default Cancel.
 */
using System.Windows.Input;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Localization;
using Prism.Commands;
using UI.BusinessLogic.DisplayProperties;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
  public class CloudFitSettingsViewModel : ViewBoss
  {
    private LengthValue _toleranceValue;

    public IDoubleBasedValue<double, double?> ToleranceValue
    {
      get
      {
        if (_toleranceValue == null)
        {
          // Built on first read; its change callback copies the entered value straight into
          // Tolerance and returns null instead of a command.
          _toleranceValue = new LengthValue(()=>Facade)
          {
            DataSource = () => Tolerance,
            CommandWhenChanged =(val)=> 
            {
              Tolerance = val;
              return null;
            },
            MinValue = 0
          };
          RaisePropertyChanged(nameof(ToleranceValue));
        }

        return _toleranceValue;
      }
    }

    
    /// <summary>
    /// Tolerance starts at 0.05 until the user edits it through ToleranceValue.
    /// </summary>
    public double Tolerance { get; set; } = 0.05;
    public DialogButton DialogResult { get; set; } = DialogButton.Cancel;
    public CloudFitSettingsViewModel() : base(new WindowParameters(null, true, null, dismissOnScreenCaptured: true, canMaximize: true)) { }

    public ICommand OnOkClicked
    {
      get
      {
        // IsDialogValid is passed as the can-execute check, so OK stays disabled while the
        // tolerance text cannot be parsed.
        return new DelegateCommand(() =>
        {
          DialogResult = DialogButton.Ok;
          ForceClose();
        }, IsDialogValid);
      }
    }

    private bool IsDialogValid()
    {
      return !ToleranceValue.DisplayValueIsInvalid;
    }
    public override string Title => Strings.Outlier_Rejection;
  }
}
