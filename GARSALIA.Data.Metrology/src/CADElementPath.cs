/*
 * Serializable holder for a single CAD element path string, whose ToString is the path itself.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CADElementPath
    {
        public String Path;

        /* Null is nice to have in serialization.  */
        public CADElementPath()
        {
        }

        public CADElementPath(CADElementPath source)
        {
            // Copies the path string, which may be null.
            Path = source.Path;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
