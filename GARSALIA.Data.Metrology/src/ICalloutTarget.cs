/*
 * Declares a single method that returns a list of CalloutToy objects.
 */
using System.Collections.Generic;

namespace GARSALIA.Data.Metrology
{
    public interface ICalloutTarget
    {
        List<CalloutToy> GetMyCallouts();
    }
}
