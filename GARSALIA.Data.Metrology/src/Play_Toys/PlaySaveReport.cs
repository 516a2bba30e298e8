/*
 * Serializable play toy carrying ReportToy data; it adds no members.
 */
using System;

namespace GARSALIA.Data.Metrology.Play_Toys
{
    [Serializable]
    public class PlaySaveReport : PlayToyWithData<ReportToy>
    {
    }
}
