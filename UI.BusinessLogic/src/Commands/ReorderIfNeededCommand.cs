/*
 * Keeps an ordered list of numeric members of one object in ascending order after one of them
 * changes, as an undoable command. The constructor snapshots every member's current value and
 * rejects nulls. Do walks upward from the changed member, raising each later value that falls
 * below its predecessor, then walks downward, lowering each earlier value that exceeds its
 * successor. Undo writes the snapshot back over all members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Prism.Events;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class ReorderIfNeededCommand : UI.BusinessLogic.Base.CommandBase
    {
        private readonly object _instance;
        private readonly IPropFieldEx _modifiedProp;
        private readonly double _modifier;
        /// <summary>
        /// Snapshot taken in the constructor, so it reflects the object as it was when the command
        /// was built, not when Do ran.
        /// </summary>
        private Dictionary<IPropFieldEx, double?> _previousValues;
        private List<IPropFieldEx> MinToMax { get; }

        public override string Description { get; set; }

        public ReorderIfNeededCommand(IFacade facade, List<IPropFieldEx> minToMax, object instance, IPropFieldEx modifiedProp, double modifier = 1) : base(facade)
        {
            _instance = instance;
            _modifiedProp = modifiedProp;
            _modifier = modifier;
            MinToMax = minToMax;
            _previousValues = MinToMax.ToDictionary(m => m, m => m.GetValue(_instance) as double?);
            // Every member must read as a double at construction; a member holding anything else
            // also turns into null through the as cast and is rejected here.
            foreach (var pair in _previousValues)
            {
                if (pair.Value == null)
                {
                    throw new ArgumentOutOfRangeException($"{pair.Key.Name} in instance:{_instance} returns null!");
                }
            }
        }

        public override async Task Do()
        {
            // _modifiedProp must be in MinToMax; otherwise IndexOf gives -1 and the loop below
            // indexes at -1 and throws.
            var modifierIndex = MinToMax.IndexOf(_modifiedProp);
            // Each comparison reads the value the previous step may have just written, so a raise
            // cascades: with values [5, 4, 2, 3] after the first was set to 5, the list becomes
            // [5, 5, 5, 5].
            for (var firstIndex = modifierIndex; firstIndex < MinToMax.Count; firstIndex++)
            {

                var secondIndex = firstIndex + 1;
                if (secondIndex >= MinToMax.Count)
                {
                    continue;
                }
                
                var first = MinToMax[firstIndex];
                var second = MinToMax[secondIndex];
                if (first == null || !first.IsValueType)
                {
                    throw new ArgumentOutOfRangeException(first?.Name + " is not a value type!");
                }

                var firstValue = MinToMax[firstIndex].GetValue(_instance) as double?;
                var secondValue = second.GetValue(_instance) as double?;

                if (firstValue == null || secondValue == null)
                {
                    throw new ArgumentOutOfRangeException(first.Name + " returned null!");
                }

                if (firstValue > secondValue)
                {
                    // The copied value is scaled by _modifier; with the default 1 the later member
                    // simply equals the earlier one.
                    second.SetValue(_instance, firstValue * _modifier);
                }
            }

            // Runs only when members lie below the changed one. With the list LowTol, HighTol and
            // LowTol at 2, setting HighTol to 1 lowers LowTol to 1.
            if (modifierIndex > 0)
            {
                for (var secondIndex = modifierIndex; secondIndex >= 0; secondIndex--)
                {
                    var firstIndex = secondIndex - 1;
                    if (firstIndex < 0)
                    {
                        continue;
                    }

                    var secondValue = MinToMax[secondIndex].GetValue(_instance) as double?;
                    var first = MinToMax[firstIndex];
                    var firstValue = first.GetValue(_instance) as double?;

                    if (secondValue < firstValue)
                    {
                        first.SetValue(_instance, secondValue * _modifier);
                    }
                }
            }
        }

        public override async Task Undo()
        {
            // Every listed member is restored, not only the ones Do touched, so any change made to
            // these members between construction and Undo is overwritten too.
            foreach (var pair in _previousValues)
            {
                pair.Key.SetValue(_instance, pair.Value);
            }
        }
    }
}
