namespace FennoVan.Communication.Messaging.Services.Dragging
{
    /// <summary>
    /// Enables sharing of dragging modifier information across components (view, viewmodel, business logic etc.)
    /// </summary>
    public interface IDragModifiers
    {
        /// <summary>
        /// <para>x = dragMode.hasFlag(TranslationX), can be combined with any key but conflicts when used with 'DragCopy'</para>
        /// Use these to compute optimum dragging functionality on client perspective.
        /// </summary>
        bool DragSnap { get; }

        /// <summary>
        /// Use these to compute optimum dragging functionality on client perspective.
        /// </summary>
        bool DragCopy { get; }
    }
}
