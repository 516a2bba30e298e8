partial class GenerateUniqueIDsForCAD_PRCWalker : PRCWalker
{
    /// <summary>
    /// Adds no state beyond what the PRCWalker constructor sets up.
    /// </summary>
    unsafe public GenerateUniqueIDsForCAD_PRCWalker() : base()
    {
    }

    private void LogDOT(string str)
    {
    }

    private void LogDOTHeader(string str)
    {
    }

    unsafe private void LogParentChildRelationshipToDOT(void* pEntity)
    {
    }

    private void FlushDOTLog()
    {
    }

    private void Log(string str)
    {
    }

    unsafe private string FormatEntityDetails(void* pEntity)
    {
        return "";
    }

    unsafe public override void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    /// <summary>
    /// The model file gets its ID through SetIDOnEntity, which receives the native ctx pointer, the
    /// type tag and indent; a false result writes false through keepWalking to ask the walk to
    /// stop.
    /// </summary>
    unsafe public override void VisitModelFile(void* pModelFile, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pModelFile, ctx, PRCEntityType.ModelFile, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Product occurrences follow the same pattern: a failed ID assignment clears keepWalking, and
    /// visitMyChildren is left as received.
    /// </summary>
    unsafe public override void VisitProductOccurrence(void* pProductOccurrence, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pProductOccurrence, ctx, PRCEntityType.ProductOccurrence, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Part definitions are tagged the same way; the managed ctxM is not used, only the native ctx
    /// pointer.
    /// </summary>
    unsafe public override void VisitPartDefinition(void* pPartDefinition, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pPartDefinition, ctx, PRCEntityType.PartDefinition, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// A failure on an annotation clears keepWalking rather than visitMyChildren, so it asks to end
    /// the whole walk, not just to skip this annotation's children.
    /// </summary>
    unsafe public override void VisitAnnotation(void* pAnnotation, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pAnnotation, ctx, PRCEntityType.Annotation, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Views get their ID the same way, with the View type tag.
    /// </summary>
    unsafe public override void VisitView(void* pView, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pView, ctx, PRCEntityType.View, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// From the topology body downward, each level passes its own PRCEntityType tag to
    /// SetIDOnEntity.
    /// </summary>
    unsafe public override void VisitTopoBody(void* pTopoBody, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pTopoBody, ctx, PRCEntityType.TopoBody, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Connex entities: a false result from SetIDOnEntity writes false through keepWalking.
    /// </summary>
    unsafe public override void VisitTopoConnex(void* pTopoConnex, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pTopoConnex, ctx, PRCEntityType.TopoConnex, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Shells follow the same stop-on-failure rule.
    /// </summary>
    unsafe public override void VisitTopoShell(void* pTopoShell, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pTopoShell, ctx, PRCEntityType.TopoShell, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Faces follow the same stop-on-failure rule.
    /// </summary>
    unsafe public override void VisitTopoFace(void* pTopoFace, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pTopoFace, ctx, PRCEntityType.TopoFace, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Loops follow the same stop-on-failure rule.
    /// </summary>
    unsafe public override void VisitTopoLoop(void* pTopoLoop, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pTopoLoop, ctx, PRCEntityType.TopoLoop, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Coedges follow the same stop-on-failure rule.
    /// </summary>
    unsafe public override void VisitTopoCoEdge(void* pTopoCoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pTopoCoEdge, ctx, PRCEntityType.TopoCoEdge, indent))
        {
            *keepWalking = false;
        }
    }

    /// <summary>
    /// Edges follow the same stop-on-failure rule, with the TopoEdge tag.
    /// </summary>
    unsafe public override void VisitTopoEdge(void* pTopoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        if (!SetIDOnEntity(pTopoEdge, ctx, PRCEntityType.TopoEdge, indent))
        {
            *keepWalking = false;
        }
    }

    unsafe public override void VisitEnd(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }
}
