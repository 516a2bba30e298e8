/*
 * Performs the same ascending-order repair as ReorderIfNeededCommand, as a plain helper that is
 * handed the target object on each call instead of holding it. ReorderIfNeeded snapshots all
 * listed members just before repairing, and UndoReorder writes that snapshot back. UndoReorder
 * must therefore follow a ReorderIfNeeded call, and it restores the state from the latest one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Helpers;

namespace UI.BusinessLogic.Commands
{
    public class ReorderValuesHelper
    {
        private readonly IPropFieldEx _modifiedProp;
        private readonly double _modifier;
        /// <summary>
        /// Filled only by ReorderIfNeeded; it stays null until that runs.
        /// </summary>
        private Dictionary<IPropFieldEx, double?> _previousValues;
        private List<IPropFieldEx> MinToMax { get; }

        public ReorderValuesHelper(List<IPropFieldEx> minToMax, IPropFieldEx modifiedProp, double modifier = 1)
        {
            _modifiedProp = modifiedProp;
            _modifier = modifier;
            MinToMax = minToMax;
        }

        public void ReorderIfNeeded(object instance)
        {
            // The snapshot is taken on each call before any write, so it holds the values as
            // handed in, including any value the caller set just before.
            _previousValues = MinToMax.ToDictionary(m => m, m => m.GetValue(instance) as double?);

            var modifierIndex = MinToMax.IndexOf(_modifiedProp);
            // Raises members above the changed one that fall below their predecessor, and each
            // step reads what the last one wrote: values [2, 1] with the first just changed become
            // [2, 2].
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

                var firstValue = MinToMax[firstIndex].GetValue(instance) as double?;
                var secondValue = second.GetValue(instance) as double?;

                if (firstValue == null || secondValue == null)
                {
                    throw new ArgumentOutOfRangeException(first.Name + " returned null!");
                }

                if (firstValue > secondValue)
                {
                    second.SetValue(instance, firstValue * _modifier);
                }
            }

            if (modifierIndex > 0)
            {
                // Lowers earlier members that exceed their successor, walking down from the
                // changed index; this is skipped when the changed member is first in the list.
                for (var secondIndex = modifierIndex; secondIndex >= 0; secondIndex--)
                {
                    var firstIndex = secondIndex - 1;
                    if (firstIndex < 0)
                    {
                        continue;
                    }

                    var secondValue = MinToMax[secondIndex].GetValue(instance) as double?;
                    var first = MinToMax[firstIndex];
                    var firstValue = first.GetValue(instance) as double?;

                    if (secondValue < firstValue)
                    {
                        first.SetValue(instance, secondValue * _modifier);
                    }
                }
            }
        }

        public void UndoReorder(object instance)
        {
            // Restores every listed member to its value at the last ReorderIfNeeded call,
            // including the changed member, whose snapshot already held the caller's new value.
            foreach (var pair in _previousValues)
            {
                pair.Key.SetValue(instance, pair.Value);
            }

        }
    }
}
