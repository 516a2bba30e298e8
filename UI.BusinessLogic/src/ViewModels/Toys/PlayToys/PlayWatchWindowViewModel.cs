/*
 * Configures a play toy that, when played, either opens or closes a chosen watch window. The
 * chosen window is the toy's data and is set through a two-step pick workflow. Whether to open or
 * close is a setting held on this view model; it is persisted with the view model and edited
 * through a selection list that changes it by command. Playing reads both the toy's data and the
 * stored option at that moment, so changes made after setup take effect on the next play. The play
 * action returns no command, so it leaves nothing to undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using GARSALIA.Data.Metrology;
using System.Security.Permissions;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public class PlayWatchWindowViewModel : PlayToyWithDataViewModel<PlayWatchWindow>
    {
        #region Constructors

        // ReSharper disable once UnusedParameter.Local
        protected PlayWatchWindowViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData.
            info.GetValue("OpenOrClose", out _openOrClose);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Entries are stored by key, so writing this value before the base state does not
            // affect reading, as long as the keys stay distinct.
            info.AddValue("OpenOrClose", _openOrClose);
            base.GetObjectData(info, context);
        }

        public PlayWatchWindowViewModel(PlayWatchWindow toy, IFacade facade)
            : base(toy, facade)
        {
        }

        #endregion Constructors

        protected override Func<ICommandBase> Play
        {
            get
            {
                // Each play evaluates the option and the toy's data afresh. Opening passes the
                // primary HUD's toy, or null when there is no primary HUD model.
                return () =>
                {
                    if (_openOrClose == OpenOrCloseOption.Open)
                        WatchWindowManager.Show(Toy.GetData(), Facade.InstManager.PrimaryHudModel?.Toy);
                    else
                        WatchWindowManager.CloseWatchWindow(Toy.GetData());
                    return null;  // no undo
                };
            }
        }

        private PromptToggleButtonValue _pickWatchWindow;

        [Property(Group.None, true, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue PickWatchWindow
        {
            get
            {
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                if (_pickWatchWindow == null)
                {
                    // Built once. The caption callback shows the current window's name and falls
                    // back to the Pick text when the toy has no data yet.
                    _pickWatchWindow = new PromptToggleButtonValue(
                        () => Facade?.PromptingManager,
                        () => Strings.Watch_Window,
                        () => Toy.GetData()?.Name ?? Strings.Pick)
                    {
                        Workflow = () =>
                        {
                            var steps = new List<IPromptStep>();
                            // Both steps share this holder: the select step fills it with the
                            // chosen watch window, and the replace step then reads it to set the
                            // toy's data. The steps must therefore run in this order.
                            var holder = new ToyHolder<WatchWindowToy>();
                            steps.Add(new SelectToyStep<WatchWindowToy>(holder, Strings.Select_Watch_Window));
                            steps.Add(new ReplacePlayToyDataStep<PlayWatchWindow, WatchWindowToy>(Toy, holder));
                            // Workflow is a callback, so each prompt gets fresh steps and a fresh
                            // holder, and an earlier selection is not carried over.
                            return new PromptWorkflow(Facade, steps, () => Strings.Set_Watch_Window_to_Show);
                        }
                    };
                }
                return _pickWatchWindow;
            }
        }

        private OpenOrCloseOption _openOrClose;
        private SelectableValue<OpenOrCloseOption> _openOrCloseDisplay;

        private static IEnumerable<OpenOrCloseOption> OpenOrCloseOptions
        {
            // Lists every value of the enum as returned by Enum.GetValues, sorted by underlying
            // value, so a new enum member becomes selectable without any change here.
            get { return Enum.GetValues(typeof(OpenOrCloseOption)).Cast<OpenOrCloseOption>(); }
        }

        [Property(order: 30, template: "SelectableValueLabelLeft", intersectable: true)]
        public SelectableValue<OpenOrCloseOption> OpenOrCloseDisplay
        {
            get
            {
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                if (_openOrCloseDisplay == null)
                {
                    // The change command writes _openOrClose by name, so renaming the field would
                    // break editing. Each option's displayed text comes from translating that
                    // value's localization key.
                    _openOrCloseDisplay = new SelectableValue<OpenOrCloseOption>(false,
                        () => OpenOrCloseOptions,
                        () => _openOrClose,
                        () => Strings.Action)
                    {
                        OnUserChanged = () =>
                            new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_openOrClose"), Toy,
                                toyVm => toyVm, _openOrCloseDisplay.CurrentSelection),
                        NamerFunc = type => type.GetLocalizationKey().Translate(),
                    };
                }
                return _openOrCloseDisplay;
            }
        }
    }
}
