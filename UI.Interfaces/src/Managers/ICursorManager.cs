using System.Threading.Tasks;

namespace UI.Interfaces.Managers
{
    /// <summary>
    /// An interface that describes a object to manage application cursor display on a per need basis.
    /// </summary>
    public interface ICursorManager
    {
        /// <summary>
        /// A method to retrieve a cursor for a given type.
        /// </summary>
        /// <param name="newCursor">A Sa cursor type.</param>
        /// <returns>An object that can be cast by the caller to the WPF Cursor type.</returns>
        object GetCursor(SaCursors newCursor);

        /// <summary>
        /// Overrides the cursor for the duration of the prompting window.
        /// </summary>
        /// <param name="dataTemplate">The template to use (defined in UI.Templates)</param>
        /// <param name="promptContent">ITextValue.Value property or passes string for a current value to display.</param>
        /// <returns></returns>
        Task OverrideCursorForPrompting(string dataTemplate, string promptContent);

        /// <summary>
        /// Clear the override cursor.
        /// </summary>
        void ClearCursorOverride();

        /// <summary>
        /// Changes the override cursor only.
        /// </summary>
        /// <param name="dataTemplate">The template to use.</param>
        /// <returns></returns>
        Task SwapOverrideCursor(string dataTemplate);
    }
}
