using System;
using System.Drawing;
using System.Linq;
using HPS;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// HOOPS implementation of a mesh graphics entity
    /// </summary>
    internal class HOOPSGraphicsMesh : HOOPSGraphicsContainer, IGraphicsMesh
    {
        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="graphicsProvider">the graphics provider</param>
        public HOOPSGraphicsMesh(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
            EnableLighting = true;
            Specular = SpecularType.None;
            ShowEdges = false;
        }

        /// <summary>
        /// The pending mesh.
        /// </summary>
        private NMesh? _pendingMesh;

        /// <summary>
        /// The mesh that is currently being displayed
        /// </summary>
        private NMesh? _activeMesh;

        /// <summary>
        /// Set the mesh to be displayed        
        /// </summary>
        /// <param name="mesh">the mesh</param>
        public void SetMesh(NMesh? mesh)
        {
            // An invalid or null mesh clears the pending mesh. The mesh already displayed stays in
            // place.
            if (mesh?.IsMeshValid() != true)
            {
                _pendingMesh = null;
                return;
            }
            _pendingMesh = mesh;
        }

        /// <summary>
        /// Whether to enable lighting to the mesh
        /// </summary>
        public bool EnableLighting { get; set; }

        /// <summary>
        /// Specular highight, either none, small, or big.
        /// </summary>
        public SpecularType Specular { get; set; }

        /// <summary>
        /// Whether to show edges
        /// </summary>
        public bool ShowEdges { get; set; }

        /// <summary>
        /// Produce a tag for the graphics entity created group.
        /// Can just be whatever so long as its useful for debugging/logging
        /// </summary>
        /// <returns></returns>
        public override string GetSegmentGroupTags()
        {
            return $"Mesh {SerialNum}";
        }

        /// <summary>
        /// Create and set segment attributes
        /// </summary>
        protected override void UpdateSegmentAttributes()
        {
            if (SegKey == null)
                return;

            SegKey.CheckHPSObject();
            SegmentKey segKey = SegKey;
            segKey.GetVisibilityControl()
                .UnsetEverything();
            segKey.GetMaterialMappingControl()
                .UnsetEverything();
            base.UpdateSegmentAttributes();
            segKey.GetVisibilityControl()
                .SetLights(EnableLighting);

            // Low sets a black specular colour, which gives no visible shine. Default
            // sets 0.35 grey. The front and back materials are both read, changed and written
            // back.
            if (Specular == SpecularType.Low)
            {
                segKey.GetMaterialMappingControl().ShowFrontFaceMaterial(out var type, out var kit, out var value);
                kit.SetSpecular(new RGBAColor(0f, 0f, 0f, 1f));
                segKey.GetMaterialMappingControl().SetFrontFaceMaterial(kit);
                segKey.GetMaterialMappingControl().ShowBackFaceMaterial(out type, out kit, out value);
                kit.SetSpecular(new RGBAColor(0f, 0f, 0f, 1f));
                segKey.GetMaterialMappingControl().SetBackFaceMaterial(kit);
            }
            else if (Specular == SpecularType.Default)
            {
                segKey.GetMaterialMappingControl().ShowFrontFaceMaterial(out var type, out var kit, out var value);
                kit.SetSpecular(new RGBAColor(0.35f, 0.35f, 0.35f, 1f));
                segKey.GetMaterialMappingControl().SetFrontFaceMaterial(kit);
                segKey.GetMaterialMappingControl().ShowBackFaceMaterial(out type, out kit, out value);
                kit.SetSpecular(new RGBAColor(0.35f, 0.35f, 0.35f, 1f));
                segKey.GetMaterialMappingControl().SetBackFaceMaterial(kit);
            }

            if(_graphicsProvider.DisplayMode == DisplayMode.ShadedWithEdges || _graphicsProvider.DisplayMode == DisplayMode.Artistic)
            {
                //In highly shaded or shaded display modes the edges and perimeter edges are always shown
                segKey.GetVisibilityControl()
                    .SetEdges(true)
                    .SetPerimeterEdges(true);
            }
            else
            {
                //Otherwise the edges are shown only if requested
                segKey.GetVisibilityControl()
                   .SetEdges(ShowEdges)
                   .SetPerimeterEdges(ShowEdges);
            }

            // The pending mesh takes priority, so the colour matches the geometry that PushToScene
            // is about to insert.
            var mesh = _pendingMesh ?? _activeMesh;
            if(mesh != null)
            {
                Color gGlobalColor = GetGlobalColor(mesh);
                segKey.GetMaterialMappingControl()
                .SetFaceColor(gGlobalColor.GetHPSColorRGBA())
                .SetEdgeColor(gGlobalColor.GetHPSColorRGBA());
            }            
        }

        /// <summary>
        /// Get the global flat face colour for the mesh
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private Color GetGlobalColor(NMesh? mesh)
        {
            if(mesh?.IsMeshValid() != true)
            {
                return Color.FromArgb(255, Color.Magenta);
            }
            int numFaces = GetNumFaces(mesh);
            // When there are per-vertex or per-face colours, the segment colour is black, because
            // those colours are set on the shell itself.
            if (mesh.Colors.Count > 1 && (mesh.Colors.Count == mesh.Vertices.Count || mesh.Colors.Count == numFaces))
                return Color.Black;
            // A single colour applies to the whole mesh. Otherwise DisplayColor is used.
            if (mesh.Colors.Count == 1)
                return mesh.Colors[0];

            return DisplayColor;
        }

        /// <summary>
        /// Get the number of faces represented in the mesh faces list
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private int GetNumFaces(NMesh? mesh)
        {
            // This looks odd because the faces list contain the number of vertices in a face before it.
            if (mesh?.IsMeshValid() != true)
            {
                return 0;
            }
            int faceCount = 0;
            // Each face is stored as a count followed by that many indices. For example,
            // [3,0,1,2,3,2,3,0] holds 2 faces, with i taking the values 0 and 4.
            for (int i = 0; i < mesh.Faces.Count; i += mesh.Faces[i] + 1)
            {
                faceCount++;
            }
            return faceCount;
        }

        /// <summary>
        /// Create and add geometry to segment
        /// </summary>
        protected override void PushToScene()
        {
            _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey segKey);
            SegKey = segKey;

            // Attributes are refreshed even when no mesh is pending.
            UpdateSegmentAttributes();

            if (_pendingMesh == null)
                return;            

            if (_pendingMesh?.IsMeshValid() != true)
                return;
            // The previous shell is removed before the new one is inserted, so only one shell
            // exists per entity.
            if (_key != null)
            {
                RemoveLiveKey(_key);
                _key.CheckHPSObject().DeleteSafe();
                _key?.Dispose();
                _key = null;
            }
            HPS.Point[] numArray = new HPS.Point[_pendingMesh.Vertices.Count];
            for (int i = 0; i < _pendingMesh.Vertices.Count; i++)
            {
                NPoint nPoint = _pendingMesh.Vertices[i];
                numArray[i] = nPoint.GetHPSPoint();
            }

            _key = SegKey.InsertShell(numArray, _pendingMesh.Faces.ToArray()).CheckHPSObject();
            AddLiveKey(_key);
            int numFaces = GetNumFaces(_pendingMesh);

            // Normals are used only when there is one per vertex or one per face. If the two
            // counts are equal, per-vertex is chosen.
            if (_pendingMesh.Normals.Count > 0 && (_pendingMesh.Normals.Count == _pendingMesh.Vertices.Count || _pendingMesh.Normals.Count == numFaces))
            {
                Vector[] normals = new Vector[_pendingMesh.Normals.Count];
                for (int j = 0; j < _pendingMesh.Normals.Count; j++)
                {
                    NVector nVector = _pendingMesh.Normals[j];
                    normals[j] = nVector.GetHPSVector();
                }

                if (_pendingMesh.Normals.Count == _pendingMesh.Vertices.Count)
                {
                    _key.SetVertexNormalsByRange(0uL, normals);
                }
                else
                {
                    _key.SetFaceNormalsByRange(0uL, normals);
                }
            }

            // A single colour was already applied as the segment face colour. Per-vertex colours
            // include alpha, per-face colours are RGB only.
            if (_pendingMesh.Colors.Count > 1 && (_pendingMesh.Colors.Count == _pendingMesh.Vertices.Count || _pendingMesh.Colors.Count == numFaces))
            {
                if (_pendingMesh.Colors.Count == _pendingMesh.Vertices.Count)
                {
                    RGBAColor[] colors = new RGBAColor[_pendingMesh.Colors.Count];
                    for (int k = 0; k < _pendingMesh.Colors.Count; k++)
                    {
                        Color color = _pendingMesh.Colors[k];
                        colors[k] = color.GetHPSColorRGBA();
                    }

                    _key.SetVertexRGBAColorsByRange(0uL, colors);
                }
                else
                {
                    RGBColor[] colors = new RGBColor[_pendingMesh.Colors.Count];
                    for (int k = 0; k < _pendingMesh.Colors.Count; k++)
                    {
                        Color color = _pendingMesh.Colors[k];
                        colors[k] = color.GetHPSColorRGB();
                    }

                    _key.SetFaceRGBColorsByRange(0uL, colors);
                }
            }

            // Once inserted, the mesh becomes the active one. The pending mesh is cleared so the
            // next push does not rebuild it.
            _activeMesh = _pendingMesh;
            _pendingMesh = null;
        }

        internal override void InnerRemove(bool doCleanup)
        {
            if (_key != null)
            {
                // Without cleanup the HOOPS shell is not deleted. Only the reference to it is
                // dropped.
                if (doCleanup)
                {
                    if (_key.Type() != HPS.Type.None)
                    {
                        RemoveLiveKey(_key);
                        _key.DeleteSafe();
                        _key?.Dispose();
                    }
                }
                _key = null;
            }

            _activeMesh = null;
            _pendingMesh = null;
            base.InnerRemove(doCleanup);
        }

        /// <summary>
        /// The geometry key used to store the shell
        /// </summary>
        private ShellKey? _key;
    }
}
