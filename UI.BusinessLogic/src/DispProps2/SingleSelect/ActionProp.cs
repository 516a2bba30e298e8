/*
 * A display property for an action. Activating it runs the command produced by OnUserActivated on
 * a background task and then revalidates. Content supplies the caption, and refreshes and culture
 * changes re-raise ContentAsString so bindings reread it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using Prism.Commands;
using UI.BusinessLogic.DispProps2.Abstract;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.DispProps2.SingleSelect
{
    public class ActionProp : DisplayProp
    {
        public ActionProp(Func<object> target) : base(target)
        {
        }

        public Func<IEnumerable<object>, ICommandBase> OnUserActivated { get; set; }

        public Func<string> Content { get; set; }
        /// <summary>
        /// Null when no Content delegate is set.
        /// </summary>
        public string ContentAsString => Content?.Invoke();

        /// <summary>
        /// A new DelegateCommand is built on each read, and its can-execute check reads IsEnabled.
        /// The work runs in Task.Run, so Execute returns before the command finishes. A null
        /// command skips the run but still revalidates.
        /// </summary>
        public DelegateCommand CommandWhenActivated => new DelegateCommand(() =>
            {
                Task.Run(async () =>
                {
                    var command = GetCommand();
                    if (command != null) await command.Run();

                    Validator?.Revalidate();
                });
            },
            () => IsEnabled);

        /// <summary>
        /// Virtual so the multi-select subclass can pass its list target instead of
        /// Target().Yield().
        /// </summary>
        protected virtual ICommandBase GetCommand()
        {
            return OnUserActivated(Target().Yield());
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ContentAsString));
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            RaisePropertyChanged(nameof(ContentAsString));
        }
    }
}
