/*
 * Clears cached regional-value results for each CalloutRegionalValueToy among a target's callouts;
 * other callout types are skipped.
 */
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    public static class ICalloutTargetExtensions
    {
        public static void ClearMyCalloutsCaches(this ICalloutTarget calloutTarget)
        {
            var myCallouts = calloutTarget.GetMyCallouts();
            foreach (var callout in myCallouts.OfType<CalloutRegionalValueToy>())
                callout.ClearCache();
        }
    }
}
