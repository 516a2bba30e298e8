/*
 * Base for one row of the settings window. Label, tooltip, visibility and enabled state are read
 * through delegates each time they are asked for, so a value changes in the UI only when a
 * PropertyChanged event for it is raised. ProcessorRefresh re-announces visibility and enabled
 * state, and OnCultureChanged re-announces label and tooltip. SetUpDisplayPropForMulti turns a
 * prop into one row that stands for several source props at once.
 */
namespace UI.BusinessLogic.DispProps2.Abstract
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using UI.Interfaces.Commands.Base;
    using UI.Interfaces.Data;

    public abstract class DisplayProp : INotifyPropertyChanged, IRefreshable, ICultureChanged
    {
        /// <summary>
        /// Shown by derived classes in place of a value when the row stands for several objects
        /// whose values differ and the field has focus.
        /// </summary>
        protected const string MultipleValuesText = "*";

        public event PropertyChangedEventHandler PropertyChanged;

        public string Label => LabelFunc?.Invoke();

        public string Tooltip => TooltipFunc?.Invoke();

        /// <summary>
        /// A null delegate counts as visible, and the same holds for enabled state.
        /// </summary>
        public bool IsVisible => Visibility?.Invoke() ?? true;

        public bool IsEnabled => Enabled?.Invoke() ?? true;

        public Func<string> LabelFunc { get; set; }

        public Func<string> TooltipFunc { get; set; }

        public Func<bool> Visibility { get; set; }

        public Func<bool> Enabled { get; set; }

        public IValidator Validator { get; set; }

        /// <summary>
        /// Deferred target (what is being changed).
        /// This may be a list of single objects or a list of multiple objects.
        /// </summary>
        public Func<object> Target { get; protected set; }

        protected DisplayProp(Func<object> target)
        {
            this.Target = target;
        }

        public void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Only visibility and enabled state are re-announced here; label and tooltip wait for
        /// OnCultureChanged.
        /// </summary>
        public virtual void ProcessorRefresh()
        {   
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(IsEnabled));
        }

        /// <summary>
        /// Change all the label texts that appear in the model.
        /// </summary>
        public virtual void OnCultureChanged()
        {
            RaisePropertyChanged(nameof(this.Label));
            RaisePropertyChanged(nameof(this.Tooltip));
        }

        /// <summary>
        /// Needs at least one source prop, because First throws on an empty list. Label, tooltip
        /// and validator are taken from the first source only.
        /// </summary>
        protected static void SetUpDisplayPropForMulti(IReadOnlyList<DisplayProp> sourceProps, DisplayProp targetMultiProp)
        {
            var firstProp = sourceProps.First();

            targetMultiProp.LabelFunc = firstProp.LabelFunc;
            targetMultiProp.TooltipFunc = firstProp.TooltipFunc;
            // The combined row is visible only if every source is visible, and null entries count
            // as visible. For example, with three sources where one is hidden, the row is hidden.
            targetMultiProp.Visibility = () => sourceProps.Select(v => v?.IsVisible ?? true).All(state => state);
            targetMultiProp.Enabled = () => sourceProps.Select(v => v?.IsEnabled ?? true).All(state => state);
            targetMultiProp.Validator = firstProp.Validator;
            // Builds a new list of each source's target every time Target is called, so the
            // targets are looked up at that moment.
            targetMultiProp.Target = () => sourceProps.Select(sourceProp => sourceProp.Target()).ToList();
        }
    }
}
