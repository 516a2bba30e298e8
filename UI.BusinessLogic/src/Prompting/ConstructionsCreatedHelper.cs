/*
 * Keeps a list of constructions and reports whether any connected construction other than a given
 * one is in it.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Prompting
{
    public class ConstructionsCreatedHelper
    {
        public List<Construction> Constructions { get; } = new List<Construction>();

        public bool OtherConstructionsCreated(Construction firstConstruction)
        {
            // All is true on an empty sequence, so a list with no connected constructions also
            // yields false.
            if (Constructions.Where(c => !c.IsDisconnected()).All(c => c == firstConstruction))
                return false;

            return true;
        }
    }
}
