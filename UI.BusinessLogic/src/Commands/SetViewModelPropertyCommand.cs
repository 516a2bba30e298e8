/*
 * Sets one property or field, reached through each toy's view model, to a shared new value for a
 * list of toys, and records each toy's old value so Undo can write it back. Do clears that record
 * first, so repeating Do records the values again. After either step, each toy gets a
 * cosmetic-change notice on the building and the optional ExtraRefreshAction runs.
 */
using GARSALIA.Data.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using GARSALIA.Core;

namespace UI.BusinessLogic.Commands
{
    public class SetViewModelPropertyCommand : CommandBase
    {
        private readonly Func<string> _descriptionFunc;
        /// <summary>
        /// Runs after the cosmetic-change notices in both Do and Undo, so a caller can refresh
        /// views those notices do not reach.
        /// </summary>
        public Action ExtraRefreshAction { get; set; }

        public SetViewModelPropertyCommand(IFacade facade,
            IPropFieldEx propField,
            List<Toy> toysWithVms,
            Func<IToyViewModel, object> getInstanceContainingPropOrField,
            object newValue,
            Func<string> optionalCommandDescription = null)
            : base(facade)
        {
            PropField = propField;
            ToysWithVms = toysWithVms;
            GetInstanceContainingPropOrField = getInstanceContainingPropOrField;
            NewValue = newValue;
            _descriptionFunc = optionalCommandDescription;
        }

        /// <summary>
        /// Wraps the single toy in a one-item list and passes everything else to the list
        /// constructor.
        /// </summary>
        public SetViewModelPropertyCommand(IFacade facade,
            IPropFieldEx propField,
            Toy toysWithVm,
            Func<IToyViewModel, object> getInstanceContainingPropOrField,
            object newValue,
            Func<string> optionalCommandDescription = null)
            : this(facade, propField, toysWithVm.YieldList(), getInstanceContainingPropOrField, newValue, optionalCommandDescription) { }

        /// <summary>
        /// Keyed by toy, so ToysWithVms must not hold the same toy twice, because Add throws on a
        /// repeated key.
        /// </summary>
        private Dictionary<Toy, object> _previousValues = new Dictionary<Toy, object>();

        public override async Task Do()
        {
            _previousValues.Clear();

            foreach (var toy in ToysWithVms)
            {
                var vm = Facade.WaitForToyToBeWrapped(toy);
                var instanceContainingPropField = GetInstanceContainingPropOrField(vm);
                // The old value is stored before the new one is set, because once SetValue has run
                // the original can no longer be read.
                _previousValues.Add(toy, PropField.GetValue(instanceContainingPropField));
                PropField.SetValue(instanceContainingPropField, NewValue, true);
            }

            ToysWithVms.ForEach(t => Facade.Building.OnToyCosmeticChange(t));
            ExtraRefreshAction?.Invoke();
        }

        public override async Task Undo()
        {
            // If Do stored no values, for example because the toy list was empty, Undo does
            // nothing: no notices are sent and no refresh runs.
            if (_previousValues.Any())
            {
                foreach (var keyvalpair in _previousValues)
                {
                    var vm = Facade.WaitForToyToBeWrapped(keyvalpair.Key);
                    var instanceContainingPropField = GetInstanceContainingPropOrField(vm);
                    PropField.SetValue(instanceContainingPropField, keyvalpair.Value, true);
                }

                ToysWithVms.ForEach(t => Facade.Building.OnToyCosmeticChange(t));
                ExtraRefreshAction?.Invoke();
            }
        }

        /// <summary>
        /// Returns null when no description function was passed to the constructor.
        /// </summary>
        public override string Description { get => _descriptionFunc?.Invoke(); set { } }

        public IPropFieldEx PropField { get; }
        public List<Toy> ToysWithVms { get; }
        public Func<IToyViewModel, object> GetInstanceContainingPropOrField { get; }
        public object NewValue { get; }
    }
}
