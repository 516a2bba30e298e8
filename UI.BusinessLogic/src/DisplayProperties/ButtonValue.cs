/*
 * Holds one button cell. Its caption is read through the label function each time, and clicking
 * runs a command built at that moment. ExecuteCommand is created on first use and kept. Its
 * can-execute state follows IsEnabled, and a refresh re-raises it. A command from OnUserClicked
 * that has no description is named after the cell label before it is awaited.
 */
using System;
using System.Collections.Generic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>A button cell: a click runs the command OnUserClicked makes (Data: the items it acts on).</summary>
    public class ButtonValue : DisplayProperty
    {
        protected Func<string> _buttonLabelFunc;
        /// <summary>
        /// Built on first read of ExecuteCommand and reused afterwards.
        /// </summary>
        protected AsyncDelegateCommand _executeCommand;

        public ButtonValue(Func<string> label, Func<string> buttonLabel = null, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left)
            : base(label, tooltip)
        {
            _buttonLabelFunc = buttonLabel;
            Alignment = horizontalAlignment;
        }

        public string ButtonLabel => _buttonLabelFunc?.Invoke();

        public HorizontalAlignment Alignment { get; set; }

        public Func<ICommandBase> OnUserClicked { get; set; }

        public Func<IEnumerable<object>> Data { get; set; }

        public virtual AsyncDelegateCommand ExecuteCommand =>
            _executeCommand ?? (_executeCommand = new AsyncDelegateCommand(async _ =>
            {
                // Asked for anew on each click, so the command reflects the state at click time.
                // With no factory or a null command, the click does nothing.
                var command = OnUserClicked?.Invoke();
                if (command == null)
                {
                    return;
                }
                UpdateCommandDescriptionIfNeeded(command);
                await command.Run();
            }, _ => IsEnabled));

        protected override void OnRefresh()
        {
            RaisePropertyChanged(nameof(ButtonLabel));
            // Skipped until the command exists, since nothing can be bound to it before then.
            _executeCommand?.RaiseCanExecuteChanged();
            base.OnRefresh();
        }
    }
}
