using System;

namespace GARSALIA.Data.Metrology.Play_Toys
{
    /// <summary>
    /// Rudimentary playtoy that freezes the viewpoint to prevent unintentional changes
    /// </summary>
    [Serializable]
    public class PlayFrozenState : PlayToyWithData<MetrologyBuildingToy>
    {
    }
}
