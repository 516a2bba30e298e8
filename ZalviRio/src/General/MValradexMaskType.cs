/* ==========================================================================
   Class  : IMGGeom
   ========================================================================== 
   Comments : Managed IMGGeom Interface
   ========================================================================== */
using ZalviRio.Math;
using ZalviRio.Back;
using ZalviRio.Point;
using ZalviRio.General;
using ZalviRio.Front;
using ZalviRio.Graph;
using ZalviRio.Body;
using ZalviRio.Surf;
using ZalviRio.Feature; 
using ZalviRio.Tuple;

namespace ZalviRio.General
{
    /// <summary>
    /// Bit masks for entity kinds, where each single member sets one distinct bit so masks can be
    /// joined with bitwise OR and tested with AND; a few members are ready-made unions of other
    /// bits.
    /// </summary>
    public enum MValradexMaskType : int
    {
        MaskGPolyhedron = 0x0001,
        MaskGSurf      = 0x0002,
        MaskGMultiLine = 0x0004,
        MaskGPointComp = 0x0008,
        MaskGCloud     = 0x0010,
        MaskSub_cloud  = 0x0020,
        MaskLabel      = 0x0040,
        MaskCADEdge    = 0x0080,
        MaskCADWire    = 0x0100,
        MaskCADFace    = 0x0200,
        MaskCADShell   = 0x0400,
        MaskCADCompound= 0x0800,
        /// <summary>
        /// Equals MaskCADFace | MaskCADShell | MaskCADCompound (0x0200 | 0x0400 | 0x0800 = 0x0E00),
        /// so it matches any of those three but not edges or wires.
        /// </summary>
        MaskCADSurface = 0x0E00,
        MaskGGroup     = 0x1000,
        MaskFeature    = 0x2000,
        MaskMeasure    = 0x4000,
        MaskCircle     = 0x8000,
        MaskCylinder   = 0x00010000,
        MaskRoundSlot  = 0x00020000,
        MaskSquareSlot = 0x00040000,
        MaskPlane      = 0x00080000,
        MaskSphere     = 0x00100000,
        MaskCone       = 0x00200000,
        MaskStud       = 0x00400000,
        MaskLine       = 0x00800000,
        MaskEdgePoint  = 0x01000000,
        MaskSurfacePoint = 0x02000000,
        /// <summary>
        /// Covers every bit from MaskCircle (0x8000) through MaskSurfacePoint (0x02000000), which
        /// is 2^26 - 2^15 = 0x03FF8000; it does not include MaskFeature (0x2000).
        /// </summary>
        MaskAllFeature = 0x03FF8000,
        MaskCameraPath = 0x04000000,
        MaskImage      = 0x08000000,
        MaskClippingObj= 0x10000000,
        /// <summary>
        /// As a signed int, -1 has all 32 bits set, so an AND test against it matches every member.
        /// </summary>
        MaskAllEntity  = -1
    };
}
