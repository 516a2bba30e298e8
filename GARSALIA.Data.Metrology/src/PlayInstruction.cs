/*
 * Play step with no attached data, adding nothing beyond its PlayToy base.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PlayInstruction : PlayToy
    {
        public PlayInstruction()
        {
        }
    }
}
