using UI.Interfaces.Data;
using GARSALIA.Instruments;
using System;

namespace UI.BusinessLogic.Bindables.Instruments
{

    /// <summary>
    /// Wraps one instrument action parameter with edit state: changes can be pending, cancelled, or
    /// reset to the default.
    /// </summary>
    public interface IActionParameterWrapper : IRefreshable
    {
        /// <summary>
        /// Gets or sets the update parent.
        /// </summary>
        /// <value>
        /// The update parent.
        /// </value>
        Action UpdateParent { get; set; }   // Due to a binding order issue we need a way to notify the IActionPrompt things have changed.

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        string Label { get; }

        /// <summary>
        /// Gets a value indicating whether  this instance has pending changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has pending changes; otherwise, <c>false</c>.
        /// </value>
        bool PendingChanges { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has other than default value.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has other than default value; otherwise, <c>false</c>.
        /// </value>
        bool OtherThanDefault { get; }

        /// <summary>
        /// Sets to default.
        /// </summary>
        void SetToDefault();

        /// <summary>
        /// Cancels the changes.
        /// </summary>
        void CancelChanges();

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        bool IsValid { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the exposed parameter value.
        /// </summary>
        /// <value>
        /// The exposed parameter value.
        /// </value>
        object ExposedParameterValue { get; }

        /// <summary>
        /// Gets the instrument action parameter.
        /// </summary>
        /// <value>
        /// The instrument action parameter.
        /// </value>
        InstrumentActionParameter InstrumentActionParameter { get; }
    }
}
