/*
 * A text data property that edits through an InputField. The field reads DataSource and reports
 * edits to UpdateValue, which builds commands with GetCommand and runs them in the background.
 * Edits meant for the undo stack are wrapped in a generic command whose undo applies the old
 * value. Other edits run directly only when targets update continuously. ValidCheck backs
 * IsComponentValid.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.DispProps2.Abstract;
using UI.Injection;
using UI.Interfaces.Commands;

namespace UI.BusinessLogic.DispProps2.SingleSelect
{
    public class TextProp : DataProp<string, string>, IInputFieldHost<string>
    {
        public TextProp(Func<object> target, Func<string> dataSource, bool continuouslyUpdateTargets = false) : base(target, dataSource, continuouslyUpdateTargets)
        {
            // The getter is a lambda, so the field reads whatever DataSource delegate is current
            // at that time, not the one present during construction.
            TextInputField = new InputField(()=>DataSource(), UpdateValue);
        }

        /// <summary>
        /// IsComponentValid passes its result back unchanged, and gives null when no check is set.
        /// </summary>
        public Func<string, string> ValidCheck { get; set; }

        public virtual string WatermarkText => "wm";
        
        public InputField TextInputField { get; }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            TextInputField.ProcessorRefresh();
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            TextInputField.OnCultureChanged();
        }

        /// <summary>
        /// Shown when sources disagree, the same "*" marker MultiActionProp uses.
        /// </summary>
        protected override string ValueToReturnIfRepresentsDifferentValues => "*";

        /// <summary>
        /// Both directions are built from GetCommand. For example, editing "a" to "b" gives a
        /// do-command for "b" and an undo-command for "a".
        /// </summary>
        private void UpdateValue(InputField field, string oldValue, string newValue, bool placeOnUndoStack)
        {
            Task.Run(async () =>
            {
                var cmd = GetCommand(newValue);
                if (cmd != null)
                {
                    if (placeOnUndoStack)
                    {
                        var genericCmd = IoC.Current.Container.GetInstance<IGenericCommand>();
                        genericCmd.Description = cmd.Description;
                        genericCmd.Facade = cmd.Facade;

                        genericCmd.OnDo = async () => { await genericCmd.DoCommand(cmd); };
                        var undoCmd = GetCommand(oldValue);
                        genericCmd.OnUndo = async () => { await genericCmd.DoCommand(undoCmd); };

                        // With continuous updates, the generic command is flagged AlreadyDone
                        // before it is run.
                        if (ContinuouslyUpdateTargets)
                            genericCmd.AlreadyDone = true;

                        await genericCmd.Run();
                    }
                    else if (ContinuouslyUpdateTargets)
                    {
                        // Without the undo stack, RunDoOnly is used only for continuous updates.
                        // Otherwise this edit runs no command here.
                        await cmd.RunDoOnly();
                    }
                }

                // Revalidation happens even when GetCommand returned null.
                Validator?.Revalidate();
            });
        }

        public string IsComponentValid(string componentValue)
        {
            return ValidCheck?.Invoke(componentValue);
        }
    }
}
