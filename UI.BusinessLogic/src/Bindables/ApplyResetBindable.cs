/*
 * Holds the apply and reset callbacks and an optional enable predicate for a pair of buttons. Each
 * button's command runs its own action and then AfterApplyOrReset. A processor refresh re-raises
 * IsEnabled so the view asks EnabledFunc again.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
    public class ApplyResetBindable : RefreshableVmBase
    {
        private IFacade _facade;

        public ApplyResetBindable(IFacade facade)
        {
            _facade = facade;
        }

        public Func<ICommandBase> ApplyCommand { get; set; }

        public Action ResetAction { get; set; }

        public Action AfterApplyOrReset { get; set; }


        public Func<bool> EnabledFunc { private get; set; }

        /// <summary>
        /// With no EnabledFunc set, the buttons count as enabled.
        /// </summary>
        public bool IsEnabled => EnabledFunc?.Invoke() ?? true;

        public override void ProcessorRefresh()
        {
            RaisePropertyChanged(nameof(IsEnabled));
        }

        /// <summary>
        /// A new DelegateCommand is built on every read. ApplyCommand is a factory, so each click
        /// runs a freshly created command. ApplyCommand and AfterApplyOrReset are invoked without
        /// null checks, so both must be set before the button executes.
        /// </summary>
        public ICommand ApplyChanges => new DelegateCommand(() =>
        {
            ApplyCommand().Run();
            AfterApplyOrReset();
        });

        public ICommand ResetChanges => new DelegateCommand(() =>
        {
            // ResetAction and AfterApplyOrReset are likewise invoked without null checks.
            ResetAction();
            AfterApplyOrReset();
        });
    }
}
