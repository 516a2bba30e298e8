/*
 * Walks a PRC model tree and writes one indented text line per visited entity, giving its type
 * name and entity ID, into the dumpResults list of a DumpModelTree_PRCWalkContextM. Each Visit
 * override passes its entity pointer and a fixed type tag to DumpEntityInTree, which holds all the
 * logic. When the context sets IgnoreDuplicateTopologyPaths, entities whose type sorts after
 * TopoEdge are reduced to a filtered ID key and skipped if that key was already seen. The seen-key
 * set is created in the constructor and only ever added to, so reusing one walker instance for a
 * second walk carries its keys over.
 */
using System;
using System.Collections.Generic;

class DumpModelTree_PRCWalker : PRCWalker
{
    /// <summary>
    /// Filtered path keys already written under IgnoreDuplicateTopologyPaths; filled only by
    /// DumpEntityInTree.
    /// </summary>
    HashSet<string> topologyDuplicateCheck;

    /// <summary>
    /// Writes nothing when ctxM is not a DumpModelTree_PRCWalkContextM, because the as-cast then
    /// yields null.
    /// </summary>
    unsafe private void DumpEntityInTree(PRCWalkContextM ctxM, PRCEntityType entityType, string indent, void* pEntity)
    {
        DumpModelTree_PRCWalkContextM ctxM_DumpModelTree = ctxM as DumpModelTree_PRCWalkContextM;
        if (ctxM_DumpModelTree != null)
        {
            if (ctxM_DumpModelTree.IgnoreDuplicateTopologyPaths)
            {
                // Types up to and including TopoEdge skip the duplicate check and are always
                // written.
                if (entityType > PRCEntityType.TopoEdge)
                {
                    // The low four bits of each path ID give its entity type, e.g. ID 35 gives 35
                    // & 0xF = 3; the key keeps entries up to TopoEdge plus entries of the current
                    // type and drops every other type.
                    var fullIDList = GetEntityPathIDs();
                    List<int> IDList = new List<int>();
                    foreach (var id in fullIDList)
                    {
                        PRCEntityType type1 = (PRCEntityType)(id & 0xF);
                        if (type1 <= PRCEntityType.TopoEdge || type1 == entityType)
                        {
                            IDList.Add(id);
                        }
                    }

                    // IDs 17, 35 and 200 join to the key "17/35/200"; any later visit that builds
                    // the same key returns here without adding a line.
                    var pathStr = String.Join("/", IDList);
                    if (this.topologyDuplicateCheck.Contains(pathStr))
                    {
                        return;
                    }
                    this.topologyDuplicateCheck.Add(pathStr);
                }
            }
            // With indent "   " and entity ID 42 a face is written as "   TopoFace (42)".
            ctxM_DumpModelTree.dumpResults.Add(indent + entityType.ToString() + " (" + Module1.GetEntityID(pEntity) + ")");
        }
    }

    public DumpModelTree_PRCWalker() : base()
    {
        topologyDuplicateCheck = new HashSet<string>();
    }

    unsafe public override void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public override void VisitModelFile(void* pModelFile, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        // Each override below only forwards to DumpEntityInTree and leaves keepWalking and
        // visitMyChildren as the caller set them.
        DumpEntityInTree(ctxM, PRCEntityType.ModelFile, indent, pModelFile);
    }

    unsafe public override void VisitProductOccurrence(void* pProductOccurrence, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.ProductOccurrence, indent, pProductOccurrence);
    }

    unsafe public override void VisitPartDefinition(void* pPartDefinition, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.PartDefinition, indent, pPartDefinition);
    }

    unsafe public override void VisitAnnotation(void* pAnnotation, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.Annotation, indent, pAnnotation);
    }

    unsafe public override void VisitView(void* pView, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.View, indent, pView);
    }

    unsafe public override void VisitRepItem(void* pRepItem, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.RepItem, indent, pRepItem);
    }

    unsafe public override void VisitTopoBody(void* pTopoBody, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.TopoBody, indent, pTopoBody);
    }

    unsafe public override void VisitTopoConnex(void* pTopoConnex, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.TopoConnex, indent, pTopoConnex);
    }

    unsafe public override void VisitTopoShell(void* pTopoShell, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.TopoShell, indent, pTopoShell);
    }

    unsafe public override void VisitTopoFace(void* pTopoFace, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.TopoFace, indent, pTopoFace);
    }

    unsafe public override void VisitTopoLoop(void* pTopoLoop, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.TopoLoop, indent, pTopoLoop);
    }

    unsafe public override void VisitTopoCoEdge(void* pTopoCoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.TopoCoEdge, indent, pTopoCoEdge);
    }

    unsafe public override void VisitTopoEdge(void* pTopoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        DumpEntityInTree(ctxM, PRCEntityType.TopoEdge, indent, pTopoEdge);
    }

    unsafe public override void VisitEnd(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }
}
