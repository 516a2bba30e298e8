/// <summary>
/// A PRC walker whose only change is setting the depth limit to rep items whenever a walk begins.
/// </summary>
internal class GetPoints_PRCWalker : PRCWalker
{

    public override unsafe void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
        SetDepthLimit(PRCEntityType.RepItem);
    }
}
