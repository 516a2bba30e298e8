/*
 * Draws a texture as one four-cornered shell whose longer side equals SizeInWorld and whose shape
 * follows the image's width-to-height ratio. The segment is set up for unlit textured faces, with
 * the texture taken from TexturePath. Each push deletes any earlier shell, looks the image size up
 * in the provider's TextureImageSizeMap and builds the corners in the frame's XY plane. Once the
 * key validates, it sets normals along the frame's z axis and UV coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HPS;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Graphics;
using GARSALIA.Logging;
using WPFDrawing=System.Windows.Media;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// textured quad
    /// </summary>
    internal class HOOPSGraphicsTexturedQuad : HOOPSGraphicsGeom, IGraphicsTexturedQuad
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsTexturedQuad");

        public double SizeInWorld { get; set; }

        public string TexturePath { get; set; }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg)) { return false; }

            // Sizes at or below 1e-14, including zero and negatives, are rejected.
            if (this.SizeInWorld <= 1e-14) 
            {
                msg = $"invalid size {SizeInWorld}";
                return false; 
            }

            return true;
        }

        public HOOPSGraphicsTexturedQuad(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
            this.TexturePath = "";
        }

        public override string GetSegmentGroupTags()
        {
            // TexturePath is part of the tags, and InitNewSegment sets the face texture at segment
            // level from it.
            return "TexturedQuads," + this.TexturePath;
        }

        public override void InitNewSegment(SegmentKey seg)
        {
            base.InitNewSegment(seg);

            // Only faces are shown, with lighting off, and the material attribute is locked on the
            // segment.
            seg.GetVisibilityControl().SetEdges(false).SetPerimeterEdges(false).SetLines(false).SetFaces(true).SetLights(false);

            seg.GetSubwindowControl().SetRenderingAlgorithm(Subwindow.RenderingAlgorithm.ZBuffer);

            seg.GetMaterialMappingControl().SetFaceTexture(TexturePath);

            seg.GetAttributeLockControl().SetLock(AttributeLock.Type.Material, true);

            seg.GetVisualEffectsControl().SetSilhouetteEdgesEnabled(false);
        }

        protected override void PushToScene()
        {
            this.ValidateGeomKey();

            // Invalid geometry removes any existing shell instead of leaving it on screen.
            if (!this.IsGeometryValid(out var msg)) { logger.Warn("geom validation failed: " + msg); this.InnerRemove(true); return; }

            // An earlier shell is deleted so each push ends with exactly one fresh shell.
            ShellKey sk = this.GeomKey as ShellKey;

            //will force rebuild
            if (sk != null) { this.InnerRemove(true); sk = null; this.GeomKey = null; }

            _graphicsProvider.SegMgr.GetSegment(this, out var seg);

            System.Drawing.Size szIm;
            // The map is shared provider state and is read under its lock. With no entry for
            // TexturePath, the push ends with no shell at all, because the old one is already
            // gone.
            lock (this._graphicsProvider.TextureImageSizeMap)
            {
                if (!this._graphicsProvider.TextureImageSizeMap.TryGetValue(this.TexturePath, out szIm))
                {
                    return;
                }
            }

            double sx_meters_max = this.SizeInWorld;
            double sy_meters_max = this.SizeInWorld;
            // Example: a 1920×1080 image at SizeInWorld 2 gives a ratio of about 1.78, width 2 and
            // height 1.125; a 500×1000 image gives width 1 and height 2. A square image takes the
            // else branch, with both sides equal to SizeInWorld.
            double aspectRatio = (double)szIm.Width / (double)szIm.Height;
            if (aspectRatio > 1.0)
            {
                sy_meters_max = sx_meters_max / aspectRatio;
            }
            else
            {
                sx_meters_max = sy_meters_max * aspectRatio;
            }

            double hbW = sx_meters_max / 2;
            double hbH = sy_meters_max / 2;

            // The corners run counterclockwise around the frame origin, as seen from the frame's
            // +z side, starting at the +x+y corner.
            var pta = new List<Point>()
            {
                (this.Frame * new NVector(hbW, hbH, 0.0)).GetHPSPoint(),
                (this.Frame * new NVector(-hbW, hbH, 0.0)).GetHPSPoint(),
                (this.Frame * new NVector(-hbW, -hbH, 0.0)).GetHPSPoint(),
                (this.Frame * new NVector(hbW, -hbH, 0.0)).GetHPSPoint()
            };

            //------------------------------------------------------------------
            //use frame z axis as vertex normal
            NVector vertNorm = this.Frame.MultiplyRot(new NVector(0.0, 0.0, 1.0));

            // MultiplyRot applies only the frame's rotation, so translation does not shift the
            // normal; all four vertices share it.
            var norms = new List<Vector>()
            {
                vertNorm.GetHPSVector(),
                vertNorm.GetHPSVector(),
                vertNorm.GetHPSVector(),
                vertNorm.GetHPSVector()
            };

            //------------------------------------------------------------------
            var faceList = new List<int>()
            {
                4, //4 vertices per face
                0, //corner idx v0
                1, //corner idx v1
                2, //corner idx v2
                3, //corner idx v3
            };

            // Vertices 0–3 take the UV pairs below in order: (1,1) at +x+y, (0,1) at -x+y, (0,0)
            // at -x-y and (1,0) at +x-y. So u grows along the frame's x axis and v along its y
            // axis.
            var faceIdxUV = new ulong[]
            {
                0, 1, 2, 3
            };

            //------------------------------------------------------------------
            var uvCoords = new List<float>()
            {
                1f, 1f,
                0f, 1f,
                0f, 0f,
                1f, 0f
            };

            sk = seg.InsertShell(pta.ToArray(), faceList.ToArray());

            this.GeomKey = sk;

            // Normals and UVs are set only on a shell whose key validates.
            if (this.ValidateGeomKey())
            {
                this.AddLiveKey(sk);

                sk.SetVertexNormalsByRange(0, norms.ToArray());
                sk.SetVertexParametersByList(faceIdxUV, uvCoords.ToArray());
            }
        }
    }
}
