// Stand-in for Extreme Optimization's Extreme.License (commercial library, not available here).
// The licence check stays in force: this stand-in holds no key and validates none, so Verify
// always refuses, as the library does for a code it cannot validate.
using System;

namespace Extreme
{
    public static class License
    {
        public static void Verify(string user, string company, string code)
        {
            throw new UnauthorizedAccessException("The Extreme Optimization licence could not be verified.");
        }
    }
}
