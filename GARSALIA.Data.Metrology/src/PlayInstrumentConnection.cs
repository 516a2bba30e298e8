/*
 * Play step whose data is an Instrument, adding nothing to its generic base.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PlayInstrumentConnection : PlayToyWithData<Instrument>
    {
        public PlayInstrumentConnection()
        {
        }
    }
}
