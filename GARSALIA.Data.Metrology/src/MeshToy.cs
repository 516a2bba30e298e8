/*
 * Holds an NMesh, and every access to it runs under lock(this). Each change, whether through the
 * MeshData setter, SwapColors, Clear or TransformToy, calls MarkRevision, which increments a
 * revision counter and clears the callout caches. Projection goes through a prepared projectable
 * mesh that is cached together with the revision it was built at, and rebuilt when the revision
 * has changed. GetSoleInstrument prefers the input instrument of a CloudBundle that holds this toy
 * in a cubby tagged 7, and otherwise asks the base class.
 */
using System.Collections.Generic;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Meshing;
using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Drawing;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class MeshToy : PhysicalToy, IProjectionTarget, IRegionalValues, ICalloutTarget
    {
        private NMesh meshData;
        /// <summary>
        /// Neither the cache nor its revision is serialized, so after deserialization the cache is
        /// empty and is built on the next projection.
        /// </summary>
        [NonSerialized]
        private IProjectableMesh projectibleMeshCache;
        [NonSerialized]
        private long projectibleMeshCacheRevisionLevel;



        public override string DescriptiveName => Strings.Mesh;

        public void Clear()
        {
            lock (this)
            {
                MeshData = new NMesh();
                // The setter already marks a revision, so Clear raises the level by two; only
                // inequality matters to the cache.
                MarkRevision();
            }
        }

        /// <summary>
        /// Assigning through this setter is what keeps the projection cache in step with mesh
        /// replacement.
        /// </summary>
        private NMesh MeshData { get => meshData; set { meshData = value; MarkRevision(); } }

        public bool HasData()
        {
            lock (this)
            {
                return MeshData.HasData();
            }
        }

        public NMesh GetMeshReadOnly()
        {
            // Returns the stored mesh itself. Edits made through it do not call MarkRevision, so
            // the projection cache and callouts will not see them.
            lock (this)
                return this.MeshData;
        }

        public NMesh GetMeshCopy()
        {
            lock (this)
                return this.MeshData.MakeCopy();
        }

        public void SwapMesh(NMesh newMesh)
        {
            lock (this)
                this.MeshData = newMesh;
        }

        public void SwapColors(List<Color> color)
        {
            lock (this)
            {
                // The list is assigned as given, so the mesh holds the caller's list; the explicit
                // MarkRevision is needed because no setter runs.
                this.MeshData.Colors = color;
                MarkRevision();
            }
        }

        public ulong GetVertexCount()
        {
            lock (this)
                return (ulong)MeshData.Vertices.Count;
        }

        public IList<NPoint> GetVertices()
        {
            // Returns the mesh's own vertex list, not a copy, and the lock covers only the fetch.
            lock (this)
                return this.MeshData.Vertices;
        }

        public ulong GetFaceCount()
        {
            lock (this)
                return (ulong)this.MeshData.GetNumFaces();
        }

        public ulong GetColorCount()
        {
            // A mesh with a null color list reports 0.
            lock (this)
                return (ulong)(this.MeshData.Colors?.Count ?? 0);
        }

        #region Constructors

        public MeshToy()
        {
            MeshData = new NMesh();
        }

        public MeshToy(MeshToy source)
        {
            Set(source);
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
            MeshToy entity = source as MeshToy;
            if (entity != null)
            {
                this.MeshData = entity.MeshData.MakeCopy();
            }
        }

        #endregion Constructors

        public override bool TransformToy(NScalingTransform deltaTransInWorld)
        {
            lock (this)
            {
                if (MeshData == null) return false;

                // The mesh is transformed in place, so the revision must be marked to invalidate
                // the prepared projectable mesh.
                MeshData.Transform(deltaTransInWorld);

                MarkRevision();
            }

            return true;
        }

        public override Instrument GetSoleInstrument()
        {
            // Looks only at holders tagged 7 and uses the first whose parent's toy is a
            // CloudBundle.
            var cloudBundle = GetCubbiesWhoHoldMe()
                .Where(holder => holder.ChildTag == 7)
                .Select(holder => holder.GetParent())
                .Select(holderParent => holderParent.GetToy())
                .OfType<CloudBundle>()
                .FirstOrDefault();

            if (cloudBundle != null)
            {
                return cloudBundle.SoleInputInstrument;
            }
            return base.GetSoleInstrument();
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            var pMesh = GetProjectableMesh();
            var result = new PointAndNormal();
            if (pMesh.MeshProjectPoint(measuredPt, result, null))
            {
                return result;
            }
            // Null when MeshProjectPoint reports failure, instead of a half-filled result.
            return null;
        }

        public override IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null)
        {
            //Get the projectable mesh.
            var pMesh = GetProjectableMesh();

            var result = new List<PointAndNormal>();
            if (pMesh.MeshProjectPoints(measuredPts, ref result, null))
            {
                return result;
            }
            return null;
        }


        /// <summary>
        /// Returns a projectable mesh prepared for the current revision. Example: a cache built at
        /// revision 3 is dropped after SwapMesh raises the level to 4, and is rebuilt on the next
        /// call. The lock keeps the revision check and the rebuild together with the other locked
        /// mesh operations.
        /// </summary>
        private IProjectableMesh GetProjectableMesh()
        {
            // The revision is read before building, under the lock that guards the mesh.
            lock (this)
            {
                var currL = RevisionLevel;
                if (currL != this.projectibleMeshCacheRevisionLevel)
                    this.projectibleMeshCache = null;


                if (this.projectibleMeshCache == null)
                {
                    //because IMeshOperations can be swapped out by a different provider pointer we 
                    //must acquire the interface for it every time
                    var topStub = ProviderStubHub.MeshingOperations;
                    // Built from the field directly, which skips the setter so that no new
                    // revision is marked during the rebuild.
                    var projectableMesh = topStub.CreateProjectableMesh(this.meshData);
                    projectableMesh.PrepareMesh();
                    this.projectibleMeshCache = projectableMesh;
                    this.projectibleMeshCacheRevisionLevel = currL;
                }
                return this.projectibleMeshCache;
            }
        }

        #region IRegionalValues

        public bool CanHaveRegionalValues()
        {
            // Regional values come from the mesh only when NMesh implements IRegionalValues;
            // otherwise this gives false and the two methods below give null.
            return (MeshData as IRegionalValues)?.CanHaveRegionalValues() ?? false;
        }

        public List<double> GetRegionalValues(NVector center, double radius)
        {
            return (MeshData as IRegionalValues)?.GetRegionalValues(center, radius);
        }

        public StatisticsDouble ComputeRegionalValueStatistics()
        {
            return (MeshData as IRegionalValues)?.ComputeRegionalValueStatistics();
        }

        public override List<CalloutToy> GetMyCallouts()
        {
            var list = base.GetMyCallouts();
            var circleNode = GetCalloutNode();
            if (circleNode != null)
            {
                // Adds the callouts found under the callout node to those the base class collects.
                list.AddRange(circleNode.GetSpecificChildToysAndDrillContainers<CalloutToy>());
            }
            return list;
        }

        #endregion IRegionalValues

        #region RevisionLevel

        /// <summary>
        /// Read and incremented through Interlocked, so a 64-bit value is never seen half-written
        /// by another thread.
        /// </summary>
        private long _revisionLevel = 1;

        public void MarkRevision()
        {
            System.Threading.Interlocked.Increment(ref _revisionLevel);
            ICalloutTargetExtensions.ClearMyCalloutsCaches(this);
        }

        public long RevisionLevel => System.Threading.Interlocked.Read(ref _revisionLevel);

        /// <summary>
        /// Serializers that build objects without running constructors or field initializers would
        /// otherwise leave this at 0; it is reset to 1 before the fields are filled.
        /// </summary>
        [OnDeserializing]
        protected void SetDefaults(StreamingContext c = new StreamingContext())
        {
            this._revisionLevel = 1;
        }

        #endregion RevisionLevel

    }
}
