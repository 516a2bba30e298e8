/*
 * Looks up the entity named by a '/'-separated path of numeric IDs held in a
 * GetEntityByPath_PRCWalkContextM. VisitBegin checks the context and the path, then sets the base
 * walker's depth limit to the entity type held in the low four bits of the path's last ID. Every
 * entity visit, whatever its kind, hands its pointer, both contexts and both flag pointers to
 * CheckEntityPath, so that method decides whether the walk continues or descends.
 */
using System;

partial class GetEntityByPath_PRCWalker : PRCWalker
{
    unsafe public override void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
        {
            // Any other context type carries no path, so keepWalking is set false and no depth
            // limit is set.
            GetEntityByPath_PRCWalkContextM ctxM_GetEntityByPath = ctxM as GetEntityByPath_PRCWalkContextM;
            if (ctxM_GetEntityByPath == null)
            {
                *keepWalking = false;
                return;
            }
            else
            {
                // A null or empty path also stops the walk; without the Length check, Split would
                // return one empty part and Convert.ToInt32 would throw FormatException.
                if ((ctxM_GetEntityByPath.EntityPath == null) || (ctxM_GetEntityByPath.EntityPath.Length == 0))
                {
                    *keepWalking = false;
                    return;
                }
                var entityPathParts = ctxM_GetEntityByPath.EntityPath.Split('/');
                var length = entityPathParts.Length;
                if (length == 0)
                {
                    *keepWalking = false;
                    return;
                }
                // The last part is the target's ID, parsed through Int32, so a non-numeric or
                // out-of-range part throws. Example: "17/35/200" gives 200, and 200 & 0xF = 8, so
                // the limit becomes the type whose value is 8.
                var entityType = (UInt32)Convert.ToInt32(entityPathParts[length - 1]);
                // SetDepthLimit only stores the type in depthLimit, replacing any earlier limit on
                // this walker.
                this.SetDepthLimit((PRCEntityType)(entityType & 0xF));
            }
        }
    }

    /// <summary>
    /// Every entity visit below, including Annotation, View, RepItem, TopoShell and TopoFace, is
    /// checked against the path.
    /// </summary>
    unsafe public override void VisitModelFile(void* pModelFile, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        // Both flag pointers go through untouched, so CheckEntityPath alone decides keepWalking
        // and visitMyChildren; this override writes neither.
        CheckEntityPath(pModelFile, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitProductOccurrence(void* pProductOccurrence, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        // Product occurrences take the same route into CheckEntityPath.
        CheckEntityPath(pProductOccurrence, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitPartDefinition(void* pPartDefinition, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pPartDefinition, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitTopoBody(void* pTopoBody, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        // Topology levels are forwarded the same way, each with its own entity pointer.
        CheckEntityPath(pTopoBody, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitTopoConnex(void* pTopoConnex, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pTopoConnex, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitTopoLoop(void* pTopoLoop, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pTopoLoop, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitTopoCoEdge(void* pTopoCoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pTopoCoEdge, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitTopoEdge(void* pTopoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pTopoEdge, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitAnnotation(void* pAnnotation, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pAnnotation, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitView(void* pView, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pView, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitRepItem(void* pRepItem, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pRepItem, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitTopoShell(void* pTopoShell, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pTopoShell, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    unsafe public override void VisitTopoFace(void* pTopoFace, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        CheckEntityPath(pTopoFace, ctxM, ctx, indent, keepWalking, visitMyChildren);
    }

    /// <summary>
    /// Holds no fields of its own; all path state lives in the context object.
    /// </summary>
    public GetEntityByPath_PRCWalker() : base()
    {
    }
}
