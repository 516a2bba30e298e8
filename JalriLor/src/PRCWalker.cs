/*
 * Base class for walking a PRC model tree. Subclasses override paired Visit and Leave hooks for
 * each entity kind; each hook receives the entity pointer, a managed and a native context, an
 * indent string and flag pointers it may write. The walker holds three lists of native pointers
 * and transforms, a depth limit that subclasses set, and a visit counter. GetEffectiveTransform
 * combines the transform list through Module1. Dispose clears and nulls the lists, after which
 * GetEntityStack returns null.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

partial class PRCWalker : IDisposable
{
    /// <summary>
    /// Public, so a caller can replace the three-space default before walking.
    /// </summary>
    public string indentString = "   ";

    protected GARSALIA.Logging.ILogIt Logger;

    /// <summary>
    /// Clears the three stacks and nulls each field, so a second call finds null and does
    /// nothing.
    /// </summary>
    unsafe private void ReleaseNativeState()
    {
        this.entityStack?.Clear();
        this.entityStack = null;
        this.transformStack?.Clear();
        this.transformStack = null;
        this.actualParents?.Clear();
        this.actualParents = null;
    }

    unsafe private void* pModelFile;

    private PRCWalkContextM ctxM;

    unsafe private PRCWalkContext* pCtx;

    /// <summary>
    /// Starts as Invalid until SetDepthLimit is called.
    /// </summary>
    PRCEntityType depthLimit = PRCEntityType.Invalid;

    /// <summary>
    /// Native entity pointers stored as IntPtr; GetEntityStack hands out this same list object.
    /// </summary>
    private List<IntPtr> entityStack = new List<IntPtr>();

    /// <summary>
    /// Read by GetEffectiveTransform, which passes the whole list to Module1.GetCombinedTransform.
    /// </summary>
    private List<A3DMatrix4x4> transformStack = new List<A3DMatrix4x4>();

    private List<IntPtr> actualParents = new List<IntPtr>();

    /// <summary>
    /// Starts at zero for each new walker and is read through GetNumEntitiesVisited.
    /// </summary>
    private UInt32 numEntitiesVisited = 0;

    unsafe public PRCWalker()
    {
    }

    /// <summary>
    /// The caller owns the output buffer; Module1.GetCombinedTransform writes into it and the same
    /// pointer is returned, so the call can be used inline.
    /// </summary>
    unsafe public A3DMatrix4x4* GetEffectiveTransform(A3DMatrix4x4* result)
    {
        Module1.GetCombinedTransform(result, this.transformStack);
        return result;
    }

    /// <summary>
    /// Returns the live stack, not a copy; it changes as the walk moves on and is cleared by
    /// Dispose.
    /// </summary>
    public List<IntPtr> GetEntityStack()
    {
        return this.entityStack;
    }

    /// <summary>
    /// Overwrites any earlier limit; GetEntityByPath_PRCWalker calls this from its VisitBegin.
    /// </summary>
    public void SetDepthLimit(PRCEntityType depthLimit)
    {
        this.depthLimit = depthLimit;
    }

    public UInt32 GetNumEntitiesVisited()
    {
        return this.numEntitiesVisited;
    }

    /// <summary>
    /// Every hook below has an empty body, so a subclass overrides only the kinds it needs; Visit
    /// hooks also get visitMyChildren, which the Leave hooks do not.
    /// </summary>
    unsafe public virtual void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitModelFile(void* pModelFile, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveModelFile(void* pModelFile, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitProductOccurrence(void* pProductOccurrence, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveProductOccurrence(void* pProductOccurrence, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitPartDefinition(void* pPartDefinition, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeavePartDefinition(void* pPartDefinition, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitAnnotation(void* pAnnotation, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveAnnotation(void* pAnnotation, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitView(void* pView, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveView(void* pView, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitRepItem(void* pRepItem, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveRepItem(void* pRepItem, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitTopoBody(void* pTopoBody, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveTopoBody(void* pTopoBody, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitTopoConnex(void* pTopoConnex, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveTopoConnex(void* pTopoConnex, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitTopoShell(void* pTopoShell, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveTopoShell(void* pTopoShell, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitTopoFace(void* pTopoFace, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveTopoFace(void* pTopoFace, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitTopoLoop(void* pTopoLoop, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveTopoLoop(void* pTopoLoop, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitTopoCoEdge(void* pTopoCoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveTopoCoEdge(void* pTopoCoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitTopoEdge(void* pTopoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking, bool* visitMyChildren)
    {
    }

    unsafe public virtual void LeaveTopoEdge(void* pTopoEdge, PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    unsafe public virtual void VisitEnd(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
    }

    /// <summary>
    /// The return value is marshalled as a single byte for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public bool Walk(void* pModelFile, PRCWalkContextM ctxM, PRCWalkContext* ctx)
    {
        // Forwards to the five-argument Walk overload, passing false and an empty string as its
        // last two arguments.
        return this.Walk(pModelFile, ctxM, ctx, false, "");
    }

    /// <summary>
    /// The stacks are released only on an explicit Dispose; a call with disposing false releases
    /// nothing.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.ReleaseNativeState();
        }
    }

    public void Dispose()
    {
        // Dispose(true) clears the lists; SuppressFinalize then tells the runtime that this object
        // needs no finalizer run.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
