using System;

namespace UI.BusinessLogic
{
    public static class ScopeExtensions
    {
        /// <summary>Runs the action on the object and hands the same object back (for set-up inside an expression).</summary>
        public static T Also<T>(this T item, Action<T> action)
        {
            action(item);
            return item;
        }
    }
}
