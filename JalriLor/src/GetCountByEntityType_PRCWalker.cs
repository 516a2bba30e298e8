/// <summary>
/// Derives from PRCWalker and overrides only the walk's begin and end hooks, adding no per-entity
/// visit handling of its own.
/// </summary>
class GetCountByEntityType_PRCWalker : PRCWalker
{
    unsafe public GetCountByEntityType_PRCWalker() : base()
    {
    }

    unsafe public override void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public override void VisitEnd(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }
}
