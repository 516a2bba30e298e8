/*
 * Play step whose data is an Alignment, adding nothing to its generic base.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PlayAlignment : PlayToyWithData<Alignment>
    {
        public PlayAlignment()
        {
        }
    }
}
