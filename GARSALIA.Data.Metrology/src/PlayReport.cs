using System;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Playlist step that carries a report as its data.
    /// </summary>
    [Serializable]
    public class PlayReport : PlayToyWithData<ReportToy>
    {
        public PlayReport()
        {
        }
    }
}
