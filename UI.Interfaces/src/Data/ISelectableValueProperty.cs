/*
 * A non-generic view of a selectable value: options as objects and as a change-notifying
 * collection, the current selection, a name function per option, and enabled, visible and label
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data
{
    public interface ISelectableValueProperty : ICultureChanged {
        IEnumerable<object> AvailableOptionsList { get; }
        object NonGenericCurrentSelection { get; }
        string SelectableValueLabel { get; }
        Func<object, string> OptionName { get; }
        /// <summary>
        /// Selection is set with an untyped object, and OnUserChanged supplies the command for a
        /// user change.
        /// </summary>
        void SetSelectedItem(object item);
        Func<ICommandBase> OnUserChanged { get; set; }
        INotifyCollectionChanged AvailableOptions { get; }

        bool IsEnabled { get; }

        bool IsVisible { get; }

        string Label { get; }
    }
}
