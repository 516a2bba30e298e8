/*
 * Provides a combo box with an option list and a selected item, both read through delegates when
 * the object is built and again on each ProcessorRefresh. Setting SelectedOption stores the value
 * and runs the command produced by the selection-changed delegate. A refresh overwrites the
 * selection from its source without running any command. Visibility and enabled state come from
 * optional predicates that default to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class ComboBoxSource<T> : RefreshableVmBase
    {
        #region Private Fields

        private readonly IFacade _facade;
        private readonly Func<IEnumerable<T>> _getOptions;
        private readonly Func<T> _getSelected;
        private readonly Func<T,Interfaces.Commands.Base.ICommandBase> _selectionChanged;
        private SafeObservableCollection<T> _options;
        private T _selectedOption;

        #endregion

        #region Con(De)structors

        public ComboBoxSource(IFacade facade, Func<IEnumerable<T>> options, Func<T> selected,Func<T, Interfaces.Commands.Base.ICommandBase> selectionChanged)
        {
            _facade = facade;
            _getOptions = options;
            _getSelected = selected;
            _selectionChanged = selectionChanged;

            // Both delegates are called right away, so they must already work when the constructor
            // runs.
            _selectedOption = _getSelected();
            _options = new SafeObservableCollection<T>(_getOptions().ToList());
        }

        #endregion

        #region Properties

        public SafeObservableCollection<T> Options
        {
            get => _options;
            set
            {
                _options = value;
                RaisePropertyChanged(nameof(Options));
            }
        }

        public T SelectedOption
        {
            get => _selectedOption;
            set
            {
                // A value equal to the current one returns early, so it runs no command. A null
                // value gives null from ?.Equals and falls through to the next check.
                if (value?.Equals(_selectedOption) == true)
                {
                    return;
                }

                // Null is ignored, so the setter can never clear the selection.
                if (value == null)
                {
                    return;
                }

                _selectedOption = value;

                // The command is built from the new value and run synchronously. A missing
                // delegate or a null command skips this step. The setter raises no property change
                // itself.
                var command = _selectionChanged?.Invoke(value);
                command?.Run();
            }
        }

        /// <summary>
        /// A missing predicate counts as visible or enabled.
        /// </summary>
        public bool IsVisible => VisibilityCheck?.Invoke() ?? true;
        public bool IsEnabled => EnabledCheck?.Invoke() ?? true;

        public Func<bool> VisibilityCheck { get; set; }
        public Func<bool> EnabledCheck { get; set; }


        #endregion

        #region Methods

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(IsEnabled));
            // Writes the field directly instead of through the setter, so a refresh never runs the
            // selection command.
            _selectedOption = _getSelected();
            RaisePropertyChanged(nameof(SelectedOption));

            // The options are synchronized through Dispatcher.BeginInvoke from a pool task. The
            // list therefore updates after ProcessorRefresh returns, and _getOptions runs inside
            // the queued action.
            Task.Run(async () =>
            {
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    Options.Synchronize(_getOptions().ToList());
                }));
            });
        }

        #endregion
    }
}
