using System;

namespace FennoVan.Communication.Messaging.Services.Selection
{
    /// <summary>
    /// PickOnCad are the different target selection modes in FennoVan.
    /// </summary>
    [Serializable]
    public enum SelectionType
    {
        /// <summary>
        /// Serializable; stored by ordinal, so adding members at the end is safer than inserting.
        /// </summary>
        Normal,
        /// <summary>
        /// Selects the items that fall inside a drawn polygon.
        /// </summary>
        PolygonSelection,

        /// <summary>
        /// A type of selection were not items are selected but its point coordinates that are calculated on the CAD.
        /// </summary>
        PickOnCad
    }
}
