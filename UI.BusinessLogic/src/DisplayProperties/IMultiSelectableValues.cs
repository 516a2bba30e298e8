using System;
using System.Collections.Generic;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// An interface that is used in the <see cref="MultiSelectionList"/>.
    /// </summary>
    public interface IMultiSelectableValues
    {
        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        string Label { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        object SelectedItem { get; set; }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>
        /// The data source.
        /// </value>
        List<object> NonGenericDataSource { get; }

        /// <summary>
        /// Determines whether the specified one is equal.
        /// </summary>
        /// <param name="one">The one.</param>
        /// <param name="two">The two.</param>
        /// <returns></returns>
        bool AreEqual(object one, object two);

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        string GetName(object obj);

        /// <summary>
        /// Gets or sets the on user changed.
        /// </summary>
        /// <value>
        /// The on user changed.
        /// </value>
        Func<ICommandBase> OnUserChanged { get; set; }
    }

}
