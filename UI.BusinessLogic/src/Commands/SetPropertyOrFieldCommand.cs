/*
 * Assigns one value to a named property or field on a set of objects as an undoable command, and
 * serves as the base for more specific setters. The constructor cleans the inputs and checks the
 * value's type against the first object's member. Do records each object's old value and writes
 * the new one, and Undo writes the recorded values back. Both then call AfterDo, which by default
 * tells each listed thing it changed and requests one dirt sweep, and which derived commands
 * override.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Helpers;
using Thing = GARSALIA.Data.Framework.Thing;

namespace UI.BusinessLogic.Commands
{
    public class SetPropertyOrFieldCommand : UI.BusinessLogic.Base.CommandBase
    {
        /// <summary>
        /// Old values keyed by instance; filled by Do and replayed by Undo.
        /// </summary>
        protected readonly Dictionary<object, object> _oldValues = new Dictionary<object, object>();
        protected IList<object> _instances;
        protected readonly IPropFieldEx _firstProperty;
        protected readonly IList<Thing> _toRequestDirtSweepAfterChange;
        public override string Description { get; set; }

        protected override bool Undoable { get; }

        public IList<object> Instances => _instances;
        public IList<Thing> ToRequestDirtSweepAfterChange => _toRequestDirtSweepAfterChange;
        public object NewValue { get; }
        public string FieldOrPropName { get; }

        public SetPropertyOrFieldCommand(Interfaces.Data.IFacade facade, IEnumerable<object> instances, string fieldOrPropName, 
            object newValue, IEnumerable<Thing> thingsToRequestDirtSweep = null) : base(facade)
        {
            // A list argument is used as it is, any other sequence is copied once, and a null
            // sequence becomes an empty list.
            var thingsToRequestDirtSweepEnumerable = 
                thingsToRequestDirtSweep as IList<Thing> ?? thingsToRequestDirtSweep?.ToList() ?? 
                new List<Thing>();
            var instancesEnumerable = instances as IList<object> ?? instances?.ToList() ?? new List<object>();

            // Null instances are dropped, so a mix of nulls and real objects acts only on the real
            // ones.
            _instances = instancesEnumerable.Where(i => i != null).ToList();

            // With no instances left, the command is not undoable and the constructor stops here,
            // leaving name, value, member and sweep list unset; Do then returns at once.
            Undoable = Instances.Any();
            if (!Instances.Any())
            {
                return;
            }

            _toRequestDirtSweepAfterChange =
                thingsToRequestDirtSweepEnumerable.Where(thing => thing != null).ToList();

            NewValue = newValue;
            FieldOrPropName = fieldOrPropName ?? throw new ArgumentNullException(nameof(fieldOrPropName));
            _firstProperty = Instances[0].GetPropOrField(FieldOrPropName);
            // The type check applies only to value-type members found on the first instance;
            // reference-type members and names that are not found skip it.
            if (_firstProperty != null && _firstProperty.IsValueType)
            {
                if (_firstProperty.TypeCheck(newValue.GetType()) == false)
                {
                    throw new ArgumentOutOfRangeException(nameof(newValue), "Type " + newValue.GetType().Name +
                                                                            " && " + _firstProperty.Name + " do not match!");
                }
            }
        }

        public SetPropertyOrFieldCommand(Interfaces.Data.IFacade facade, object instance, string fieldOrPropName, 
            object newValue, Thing thingToRequestDirtSweep = null) : 
            this(facade, instance.Yield(), fieldOrPropName, newValue, thingToRequestDirtSweep.Yield())
        {
        }
        protected virtual void AfterDo()
        {
            if (ToRequestDirtSweepAfterChange.Any())
            {
                foreach (var thing in ToRequestDirtSweepAfterChange)
                {
                    thing.OnThingChangedAutoCancel();
                }

                // One sweep request covers the whole batch, after every thing has been notified.
                RequestDirtSweep();
            }
        }

        public override async Task Do()
        {
            _oldValues.Clear();
            if (!Instances.Any())
            {
                return;
            }
            foreach (var instance in Instances)
            {
                // The member is looked up by name on each instance rather than reusing the first
                // instance's accessor.
                var firstProperty = instance.GetPropOrField(_firstProperty.Name);
                // Add throws ArgumentException if the same instance appears twice in the list.
                _oldValues.Add(instance, firstProperty.GetValue(instance));
                firstProperty.SetValue(instance, NewValue);
            }
            AfterDo();
        }


        public override async Task Undo()
        {
            foreach (var oldValue in _oldValues)
            {
                var firstProperty = oldValue.Key.GetPropOrField(FieldOrPropName);
                firstProperty.SetValue(oldValue.Key, oldValue.Value);
            }
            // AfterDo also runs after Undo, so dependents are notified of the rollback as well.
            AfterDo();
        }
    }
}
