/*
 * A physical toy shown under the Unknown name and marked invalid as soon as it is constructed.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class UnknownToy : PhysicalToy
    {
        public override string DescriptiveName
        {
            get
            {
                return Strings.Unknown;
            }
        }

        public UnknownToy()
        {
            Valid = false;
        }
    }
}
