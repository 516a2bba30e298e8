/*
 * Lists cursor names only. No member has an explicit value, so each is numbered by position, from
 * None at 0 to Zoom at 27. Inserting or reordering a member changes the number of every member
 * after it.
 */
namespace UI.Interfaces.Managers
{
    /// <summary>The application's mouse cursors, as ICursorManager.GetCursor hands them out.</summary>
    public enum SaCursors
    {
        /// <summary>
        /// None, at 0, is also the value of a SaCursors field that is never set.
        /// </summary>
        None,
        Arrow,
        ArrowAdd,
        ArrowCant,
        ArrowLink,
        ArrowRemove,
        ArrowToggle,
        Dolly,
        DragWorkstation,
        Orbit,
        Pan,
        PanFast,
        Picker,
        PickerAdd,
        PickerRemove,
        PickerToggle,
        PolygonalLasso,
        PolygonalLassoAdd,
        PolygonalLassoAndClose,
        PolygonalLassoRemove,
        PolygonalLassoToggle,
        Precision,
        PrecisionAdd,
        PrecisionRemove,
        PrecisionToggle,
        Roll,
        ScriptSelect,
        Zoom
    }
}
