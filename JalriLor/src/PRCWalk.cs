using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Kinds of PRC entities the walker visits, in tree order from the model file down to topology
/// edges. The value sits in the low four bits of every unique entity ID.
/// </summary>
enum PRCEntityType
{
    Invalid = 0,
    ModelFile,
    ProductOccurrence,
    PartDefinition,
    Annotation,
    View,
    RepItem,
    TopoBody,
    TopoConnex,
    TopoShell,
    TopoFace,
    TopoLoop,
    TopoCoEdge,
    TopoEdge,
}

/// <summary>
/// Plain walk state shared by the hooks of one walk: the counter unique IDs are drawn from.
/// </summary>
struct PRCWalkContext
{
    public uint lastID;
}

/// <summary>
/// Managed walk state; each walker reads its own subclass and ignores the others.
/// </summary>
class PRCWalkContextM
{
}

class DumpModelTree_PRCWalkContextM : PRCWalkContextM
{
    public bool IgnoreDuplicateTopologyPaths;
    public List<string> dumpResults = new List<string>();
}

class EnumerateModelPaths_PRCWalkContextM : PRCWalkContextM
{
    public HashSet<PRCEntityType> desiredTypes = new HashSet<PRCEntityType>();
    public bool IgnoreDuplicateTopologyPaths;
    public List<string> returnedPathsInOrder = new List<string>();
    public Dictionary<string, PRCEntityType> returnedPaths = new Dictionary<string, PRCEntityType>();
    public Dictionary<string, EnumerateModelPaths_BrepInfo> returnedPathBrepInfo = new Dictionary<string, EnumerateModelPaths_BrepInfo>();
    public int lastBrepID;
    public double lastBrepTolerance = -1.0;
    public double lastBrepScaleFactor;
}

class GetEntityByPath_PRCWalkContextM : PRCWalkContextM
{
    public string EntityPath;
    public IntPtr FoundEntity;
}

/// <summary>
/// Records every visited entity with its type and path, for lookups by path and by type.
/// </summary>
class CollectEntities_PRCWalker : PRCWalker
{
    public readonly List<Tuple<string, PRCEntityType, IntPtr>> Entities = new List<Tuple<string, PRCEntityType, IntPtr>>();

    public CollectEntities_PRCWalker(PRCEntityType depthLimit = PRCEntityType.Invalid)
    {
        SetDepthLimit(depthLimit);
    }

    unsafe protected override void OnVisit(PRCEntityType type, void* pEntity, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        Entities.Add(Tuple.Create(GetEntityPath(), type, (IntPtr)pEntity));
    }
}

partial class PRCWalker
{
    /// <summary>
    /// The walker's kind of an engine entity; kinds it does not walk give Invalid.
    /// </summary>
    internal static PRCEntityType GetPRCEntityType(A3DEEntityType type)
    {
        switch (type)
        {
            case A3DEEntityType.kA3DTypeAsmModelFile: return PRCEntityType.ModelFile;
            case A3DEEntityType.kA3DTypeAsmProductOccurrence: return PRCEntityType.ProductOccurrence;
            case A3DEEntityType.kA3DTypeAsmPartDefinition: return PRCEntityType.PartDefinition;
            case A3DEEntityType.kA3DTypeMarkupGDT:
            case A3DEEntityType.kA3DTypeMarkupDatum:
            case A3DEEntityType.kA3DTypeMarkupText:
            case A3DEEntityType.kA3DTypeMkpAnnotationItem: return PRCEntityType.Annotation;
            case A3DEEntityType.kA3DTypeMkpView: return PRCEntityType.View;
            case A3DEEntityType.kA3DTypeRiBrepModel:
            case A3DEEntityType.kA3DTypeRiPolyBrepModel:
            case A3DEEntityType.kA3DTypeRiPoint: return PRCEntityType.RepItem;
            case A3DEEntityType.kA3DTypeTopoBrepData: return PRCEntityType.TopoBody;
            case A3DEEntityType.kA3DTypeTopoConnex: return PRCEntityType.TopoConnex;
            case A3DEEntityType.kA3DTypeTopoShell: return PRCEntityType.TopoShell;
            case A3DEEntityType.kA3DTypeTopoFace: return PRCEntityType.TopoFace;
            case A3DEEntityType.kA3DTypeTopoLoop: return PRCEntityType.TopoLoop;
            case A3DEEntityType.kA3DTypeTopoCoEdge: return PRCEntityType.TopoCoEdge;
            case A3DEEntityType.kA3DTypeTopoEdge: return PRCEntityType.TopoEdge;
            default: return PRCEntityType.Invalid;
        }
    }

    /// <summary>
    /// Walks the entity and its children depth first. The outer call (nested false) runs VisitBegin
    /// and VisitEnd around the walk; entities deeper than the depth limit are skipped with their
    /// children. Returns false when a hook stopped the walk.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public bool Walk(void* pEntity, PRCWalkContextM ctxM, PRCWalkContext* ctx, bool nested, string indent)
    {
        bool keepWalking = true;
        if (!nested)
        {
            this.pModelFile = pEntity;
            this.ctxM = ctxM;
            this.pCtx = ctx;
            this.numEntitiesVisited = 0;
            if (this.entityStack == null) this.entityStack = new List<IntPtr>();
            if (this.transformStack == null) this.transformStack = new List<A3DMatrix4x4>();
            if (this.actualParents == null) this.actualParents = new List<IntPtr>();
            this.entityStack.Clear();
            this.transformStack.Clear();
            this.actualParents.Clear();
            VisitBegin(ctxM, ctx, indent, &keepWalking);
            if (!keepWalking)
            {
                return false;
            }
        }

        A3DEntity entity = A3DEntity.FromPointer((IntPtr)pEntity);
        PRCEntityType type = entity == null ? PRCEntityType.Invalid : GetPRCEntityType(entity.Type);
        if (type != PRCEntityType.Invalid && (this.depthLimit == PRCEntityType.Invalid || type <= this.depthLimit))
        {
            bool visitMyChildren = true;
            this.entityStack.Add((IntPtr)pEntity);
            this.numEntitiesVisited++;
            OnVisit(type, pEntity, ctxM, ctx, indent, &keepWalking, &visitMyChildren);
            if (keepWalking && visitMyChildren)
            {
                this.actualParents.Add((IntPtr)pEntity);
                foreach (A3DEntity child in entity.Children.ToList())
                {
                    if (!Walk(child.Pointer.ToPointer(), ctxM, ctx, true, indent + this.indentString))
                    {
                        keepWalking = false;
                        break;
                    }
                }
                this.actualParents.RemoveAt(this.actualParents.Count - 1);
            }
            OnLeave(type, pEntity, ctxM, ctx, indent, &keepWalking);
            this.entityStack.RemoveAt(this.entityStack.Count - 1);
        }

        if (!nested)
        {
            bool keepWalkingAtEnd = true;
            VisitEnd(ctxM, ctx, indent, &keepWalkingAtEnd);
        }
        return keepWalking;
    }

    unsafe protected virtual void OnVisit(PRCEntityType type, void* p, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        switch (type)
        {
            case PRCEntityType.ModelFile: VisitModelFile(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.ProductOccurrence: VisitProductOccurrence(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.PartDefinition: VisitPartDefinition(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.Annotation: VisitAnnotation(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.View: VisitView(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.RepItem: VisitRepItem(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.TopoBody: VisitTopoBody(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.TopoConnex: VisitTopoConnex(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.TopoShell: VisitTopoShell(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.TopoFace: VisitTopoFace(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.TopoLoop: VisitTopoLoop(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.TopoCoEdge: VisitTopoCoEdge(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
            case PRCEntityType.TopoEdge: VisitTopoEdge(p, ctxM, ctx, indent, keepWalking, visitMyChildren); break;
        }
    }

    unsafe protected virtual void OnLeave(PRCEntityType type, void* p, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
        switch (type)
        {
            case PRCEntityType.ModelFile: LeaveModelFile(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.ProductOccurrence: LeaveProductOccurrence(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.PartDefinition: LeavePartDefinition(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.Annotation: LeaveAnnotation(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.View: LeaveView(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.RepItem: LeaveRepItem(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.TopoBody: LeaveTopoBody(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.TopoConnex: LeaveTopoConnex(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.TopoShell: LeaveTopoShell(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.TopoFace: LeaveTopoFace(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.TopoLoop: LeaveTopoLoop(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.TopoCoEdge: LeaveTopoCoEdge(p, ctxM, ctx, indent, keepWalking); break;
            case PRCEntityType.TopoEdge: LeaveTopoEdge(p, ctxM, ctx, indent, keepWalking); break;
        }
    }

    /// <summary>
    /// Unique IDs of the entities on the stack, top level first; entities without an ID (such as
    /// representation items) are left out.
    /// </summary>
    public List<int> GetEntityPathIDs()
    {
        var ids = new List<int>();
        foreach (IntPtr p in this.entityStack)
        {
            int id = JalriLor.Operations.GetExchangeEntityID(p);
            if (id != 0)
            {
                ids.Add(id);
            }
        }
        return ids;
    }

    /// <summary>
    /// The entity path of the current entity: its unique path IDs joined by "/".
    /// </summary>
    public string GetEntityPath()
    {
        return String.Join("/", GetEntityPathIDs());
    }

    /// <summary>
    /// Gives the entity the next unique ID of this walk, with its type in the low four bits.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe protected bool SetIDOnEntity(void* pEntity, PRCWalkContext* ctx, PRCEntityType type, string indent)
    {
        if (pEntity == null || ctx == null)
        {
            return false;
        }
        ctx->lastID++;
        ExchangeNative.SetEntityID(pEntity, (ctx->lastID << 4) | (uint)type);
        return true;
    }

    /// <summary>
    /// For a path search: stops the walk at the entity whose path is the one sought, and skips the
    /// children of entities not on the way to it.
    /// </summary>
    unsafe protected void CheckEntityPath(void* pEntity, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
        var ctxM_GetEntityByPath = ctxM as GetEntityByPath_PRCWalkContextM;
        if (ctxM_GetEntityByPath == null)
        {
            *keepWalking = false;
            return;
        }
        string path = GetEntityPath();
        if (path == ctxM_GetEntityByPath.EntityPath)
        {
            ctxM_GetEntityByPath.FoundEntity = (IntPtr)pEntity;
            *keepWalking = false;
        }
        else if (path.Length > 0 && !ctxM_GetEntityByPath.EntityPath.StartsWith(path + "/"))
        {
            *visitMyChildren = false;
        }
    }
}

internal unsafe partial class Module1
{
    internal static uint GetEntityID(void* pEntity)
    {
        return ExchangeNative.GetEntityID(pEntity);
    }

    /// <summary>
    /// Multiplies the transforms on the stack, outermost first, into result (identity for an empty stack).
    /// </summary>
    internal static void GetCombinedTransform(A3DMatrix4x4* result, List<A3DMatrix4x4> transformStack)
    {
        var r = new double[16];
        r[0] = r[5] = r[10] = r[15] = 1.0;
        foreach (A3DMatrix4x4 m in transformStack ?? new List<A3DMatrix4x4>())
        {
            var n = new double[16];
            for (int c = 0; c < 4; c++)
                for (int row = 0; row < 4; row++)
                    for (int k = 0; k < 4; k++)
                        n[c * 4 + row] += r[k * 4 + row] * m.m_adM[c * 4 + k];
            r = n;
        }
        for (int i = 0; i < 16; i++)
        {
            result->m_adM[i] = r[i];
        }
    }
}

/// <summary>
/// Entity attributes (ID, name, type) on the engine's entities.
/// </summary>
internal static unsafe class ExchangeNative
{
    static A3DEntity Entity(void* p) => A3DEntity.FromPointer((IntPtr)p);

    public static uint GetEntityID(void* p) => Entity(p)?.ID ?? 0;

    public static void SetEntityID(void* p, uint id)
    {
        var e = Entity(p);
        if (e != null) e.ID = id;
    }

    public static string GetEntityName(void* p) => Entity(p)?.Name ?? "";

    public static void SetEntityName(void* p, string name)
    {
        var e = Entity(p);
        if (e != null) e.Name = name ?? "";
    }

    public static int GetEntityType(void* p) => (int)(Entity(p)?.Type ?? A3DEEntityType.kA3DTypeUnknown);
}

/// <summary>
/// Stand-in for the record of a Windows structured-exception; the SEH filter takes a pointer to it.
/// </summary>
public struct _EXCEPTION_POINTERS
{
    public IntPtr ExceptionRecord;
    public IntPtr ContextRecord;
}
