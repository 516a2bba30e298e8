/*
 * A PRC walker that adds nothing to its base and overrides nothing.
 */
using GARSALIA.Core;

internal class GetModelUnits_PRCWalker : PRCWalker
{
    public GetModelUnits_PRCWalker()
    {
    }
}
