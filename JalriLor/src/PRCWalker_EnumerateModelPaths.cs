/*
 * Collects the path string of each visited entity into an EnumerateModelPaths_PRCWalkContextM: an
 * ordered list, a path-keyed type map and per-path brep settings. Each Visit override calls
 * AddPath with its type tag. AddPath filters by the context's desiredTypes, optionally skips
 * duplicate topology keys using a set kept for the walker's lifetime, and then records the path.
 * When the context's lastBrepID is positive and appears among the current path's IDs, the
 * context's last tolerance and scale factor are copied into a new EnumerateModelPaths_BrepInfo
 * stored under that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds a copied tolerance and scale factor; AddPath overwrites both defaults before storing an
/// instance.
/// </summary>
class EnumerateModelPaths_BrepInfo
{
    public double brepTolerance;
    public double brepScaleFactor;
    public EnumerateModelPaths_BrepInfo()
    {
        brepTolerance = -1.0;
        brepScaleFactor = 0;
    }
}
class EnumerateModelPaths_PRCWalker : PRCWalker
{
    unsafe public EnumerateModelPaths_PRCWalker() : base()
    {
        // The set is created once here and is not reset between walks on the same instance.
        topologyDuplicateCheck = new HashSet<string>();
    }
    /// <summary>
    /// Has no effect when ctxM is not an EnumerateModelPaths_PRCWalkContextM, because the as-cast
    /// yields null.
    /// </summary>
    private void AddPath(PRCWalkContextM ctxM, PRCEntityType entityType)
    {
        {
            EnumerateModelPaths_PRCWalkContextM ctxM_EnumerateModelPaths = ctxM as EnumerateModelPaths_PRCWalkContextM;
            if (ctxM_EnumerateModelPaths != null)
            {
                // An empty desiredTypes lets every type through; otherwise only listed types pass,
                // e.g. with desiredTypes holding only TopoFace a ModelFile visit returns here.
                if ((ctxM_EnumerateModelPaths.desiredTypes.Count > 0) && (!ctxM_EnumerateModelPaths.desiredTypes.Contains(entityType)))
                {
                    return;
                }

                if (ctxM_EnumerateModelPaths.IgnoreDuplicateTopologyPaths)
                {
                    if (entityType > PRCEntityType.TopoEdge)
                    {
                        // Each ID is masked with 0xF to get its type; keeping entries up to
                        // TopoEdge plus those of the current type means two paths that differ only
                        // in other dropped types give the same key, and the second is skipped.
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

                        var pathStr = String.Join("/", IDList);
                        if (this.topologyDuplicateCheck.Contains(pathStr))
                        {
                            return;
                        }
                        this.topologyDuplicateCheck.Add(pathStr);
                    }
                }

                // The filtered key serves only the duplicate check; the recorded path comes from
                // GetEntityPath.
                var pathAsString = GetEntityPath();
                // The ordered list gains an entry for every call that gets this far, while
                // returnedPaths is assigned by indexer with the path as key.
                ctxM_EnumerateModelPaths.returnedPathsInOrder.Add(pathAsString);
                ctxM_EnumerateModelPaths.returnedPaths[pathAsString] = entityType;
                // A lastBrepID of zero or less turns off brep info. Example: with lastBrepID 200
                // and path IDs 17, 35 and 200, the current tolerance and scale factor are attached
                // to this path.
                if (ctxM_EnumerateModelPaths.lastBrepID > 0)
                {
                    // Scans the full, unfiltered ID list, and the break stops it at the first
                    // match.
                    foreach (var id in GetEntityPathIDs())
                    {
                        if (id == ctxM_EnumerateModelPaths.lastBrepID)
                        {
                            var brepInfo = new EnumerateModelPaths_BrepInfo();
                            brepInfo.brepTolerance = ctxM_EnumerateModelPaths.lastBrepTolerance;
                            brepInfo.brepScaleFactor = ctxM_EnumerateModelPaths.lastBrepScaleFactor;
                            ctxM_EnumerateModelPaths.returnedPathBrepInfo[pathAsString] = brepInfo;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filtered path keys already recorded; shared by every AddPath call on this instance.
    /// </summary>
    HashSet<string> topologyDuplicateCheck;

    unsafe public override void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public override void VisitModelFile(void* pModelFile, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        // Each override passes only its type tag, so the entity pointer is unused and keepWalking
        // and visitMyChildren stay as received.
        AddPath(ctxM, PRCEntityType.ModelFile);
    }

    unsafe public override void VisitProductOccurrence(void* pProductOccurrence, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.ProductOccurrence);
    }

    unsafe public override void VisitPartDefinition(void* pPartDefinition, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.PartDefinition);
    }

    unsafe public override void VisitAnnotation(void* pAnnotation, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.Annotation);
    }

    unsafe public override void VisitView(void* pView, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.View);
    }

    unsafe public override void VisitTopoBody(void* pTopoBody, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.TopoBody);
    }

    unsafe public override void VisitTopoConnex(void* pTopoConnex, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.TopoConnex);
    }

    unsafe public override void VisitTopoShell(void* pTopoShell, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.TopoShell);
    }

    unsafe public override void VisitTopoFace(void* pTopoFace, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.TopoFace);
    }

    unsafe public override void VisitTopoLoop(void* pTopoLoop, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.TopoLoop);
    }

    unsafe public override void VisitTopoCoEdge(void* pTopoCoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.TopoCoEdge);
    }

    unsafe public override void VisitTopoEdge(void* pTopoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        AddPath(ctxM, PRCEntityType.TopoEdge);
    }

    unsafe public override void VisitEnd(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }
}
