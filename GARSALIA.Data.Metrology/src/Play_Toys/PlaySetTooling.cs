using System;

namespace GARSALIA.Data.Metrology.Play_Toys
{
    /// <summary>
    /// Rudimentary playtoy that is used to set the tooling being used when measuring
    /// </summary>
    [Serializable]
    public class PlaySetTooling : PlayToyWithInstrument
    {
    }
}
