/*
 * The final wizard step, shown after activation succeeds. It reports Step.Successful, supplies the
 * success title, and binds its OK button to the base class's AllDone.
 */
using System.Composition;
using System.Windows.Input;
using UI.Localization;

namespace UI.Licensing.ViewModels
{
    [Export]
    [Shared]
    public class ActivationSuccessfulViewModel : WizardViewModelBase
    {
        public override string Title
        {
            get
            {
                return Strings.Activation_Successful;
            }
        }

        protected override Step ThisStep
        {
            get
            {
                return Step.Successful;
            }
        }

        public ICommand OnOk
        {
            get
            {
                return new Prism.Commands.DelegateCommand(AllDone);
            }
        }
    }
}
