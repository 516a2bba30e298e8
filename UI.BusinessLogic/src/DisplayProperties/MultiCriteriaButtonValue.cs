/*
 * Shows one button for a set of Toy objects. It is visible only while every toy's view model
 * implements ICriteria. A click sends all the toys' view models to the criteria panel through the
 * facade's user action.
 */
namespace UI.BusinessLogic.DisplayProperties
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GARSALIA.Data.Framework;

    using UI.BusinessLogic.Commands;
    using UI.Interfaces;
    using UI.Interfaces.Data;

    public class MultiCriteriaButtonValue : ButtonValue
    {
        public MultiCriteriaButtonValue(IFacade facade,
                                        IEnumerable<Toy> toys, Func<string> label,
                                        Func<string> buttonLabel, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None,
                                        HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left)
            : base(label, buttonLabel, tooltip, horizontalAlignment)
        {
            // Evaluated on each check, so the toys sequence is enumerated again each time; an
            // empty set counts as visible because All is true for no elements.
            VisibilityCheck = () => toys.All(t => t.GetViewModel() is ICriteria);

            // The facade's action must be a PushToCriteriaPanelUserAction, or the cast throws
            // InvalidCastException.
            OnUserClicked = () =>
            {
                ((PushToCriteriaPanelUserAction) facade.UserActions.PushToCriteriaPanelUserAction).PushToCriteriaPanel(
                                                                                                                         toys.Select(
                                                                                                                                 t => t
                                                                                                                                     . GetViewModel(
                                                                                                                                                    facade)),
                                                                                                                         true);

                // The push happens directly in the click, so no command is returned.
                return null;
            };
        }
    }
}
