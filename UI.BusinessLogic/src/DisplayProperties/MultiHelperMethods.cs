/*
 * Builds enabled and visible checks for a group of display properties: each returned delegate is
 * true only when every non-null property in the group is enabled, or visible.
 */
namespace UI.BusinessLogic.DisplayProperties
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class MultiHelperMethods
    {
        public static Func<bool> IsEnabled(this IEnumerable<DisplayProperty> displayProps)
        {
            // Select is lazy, so each call of the delegate re-reads IsEnabled; a null entry counts
            // as enabled, and an empty group yields true.
            IEnumerable<bool> enabledStates = displayProps.Select(v => v?.IsEnabled ?? true);
            return () => enabledStates.All(state => state);
        }

        public static Func<bool> IsVisible(this IEnumerable<DisplayProperty> displayProps)
        {
            IEnumerable<bool> enabledStates = displayProps.Select(v => v?.IsVisible ?? true);
            return () => enabledStates.All(state => state);
        }
    }
}
