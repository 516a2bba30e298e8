/*
 * Draws a marker for a location picked on a CAD surface, and the marker's type decides which
 * graphics entity is used. A Target becomes a textured quad lifted slightly off the surface, a
 * Vector becomes a cone along the normal, and a Point becomes an X symbol. Each entity is fetched
 * from the set or created through the matching provider method, so repeated updates reuse it. A
 * type matching none of the cases draws nothing.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using System;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using Color = System.Drawing.Color;
using UI.Settings.Base;
using UI.Settings;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class LocationOnCADMarkerTranslator : GraphicsTranslatorBase
    {
        public override Type GetSupportedType()
        {
            return typeof(LocationOnCADMarker);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            // Objects that are not location markers are ignored and leave the entity set
            // untouched.
            if (!(obj is LocationOnCADMarker markerVm))
            {
                return;
            }

            var pt = new NVector(markerVm.Pt);
            var normal = (NVector)markerVm.Normal;
            // The offset is 0.01 times the normal as given, so its size follows the normal's
            // length. For example, a point at z = 1 with normal (0, 0, 1) gives z = 1.01.
            var framex = pt + normal * 0.01;

            switch (markerVm.Type)
            {
                case CadLocationType.Target:
                    // If the set already holds an entity that is not a textured quad, the method
                    // returns without drawing.
                    if (!(gfxSet.GetOrCreateEntity(gPro.AddTexturedQuad) is IGraphicsTexturedQuad gfxTexturedQuad))
                    {
                        return;
                    }
                    // The texture is addressed as an embedded resource path, not a file on disk.
                    gfxTexturedQuad.TexturePath = "GARSALIA.Graphics.HOOPSVisualize.internal.textures.laydownTarget.png";
                    gfxTexturedQuad.SizeInWorld = 0.5; // In m
                    gfxTexturedQuad.Visible = true;
                    gfxTexturedQuad.UserData = null;
                    gfxTexturedQuad.HitTestable = false;
                    // The quad is framed at the lifted point with the normal as its axis, so it
                    // lies just off the surface.
                    gfxTexturedQuad.Frame = new NTransform(framex, markerVm.Normal);
                    gfxTexturedQuad.Overlay = false;
                    gfxTexturedQuad.AlwaysOnTop = true;
                    gfxTexturedQuad.ZDisplacement = -300;
                    gfxTexturedQuad.Update();
                    break;

                // Radii 0.1 then 0.0 over a unit-length axis draw a cone from point to tip,
                // oriented by the marker frame.
                case CadLocationType.Vector:
                    var iGfxCylinder = gfxSet.GetOrCreateEntity(gPro.AddPolyCylinder);
                    var cylinder =  iGfxCylinder as IGraphicsPolyCylinder;
                    var pointBot = new NPoint(0, 0, 0);
                    var pointTop = new NPoint(0, 0, 1);
                    // A reused entity is refilled, not appended to.
                    cylinder.Points.Clear();
                    cylinder.Radii.Clear();
                    cylinder.Points.Add(new NVector(pointBot));
                    cylinder.Points.Add(new NVector(pointTop));
                    cylinder.Radii.Add(0.1);
                    cylinder.Radii.Add(0.0);
                    cylinder.DisplayColor = Color.Fuchsia;
                    // The cone starts at the surface point itself, not the lifted point, and its
                    // tip points along the normal.
                    iGfxCylinder.Frame.SetOriginAndZAxis(markerVm.Pt, markerVm.Normal);
                    iGfxCylinder.Update();
                    break;

                case CadLocationType.Point:
                    // As with the quad, an existing entity of another kind makes the method return
                    // without drawing.
                    if (!(gfxSet.GetOrCreateEntity(gPro.AddPoint) is IGraphicsPoint gfxPoint))
                    {
                        return;
                    }
                    gfxPoint.PointMarkerType = PointMarkerType.X_Symbol;
                    gfxPoint.UserData = null;
                    gfxPoint.HitTestable = false;
                    gfxPoint.AlwaysOnTop = true;
                    gfxPoint.DisplayColor = Color.Fuchsia;
                    // The cross sits at the surface point itself, without the offset used for the
                    // textured quad.
                    gfxPoint.Frame = new NTransform(pt, markerVm.Normal);
                    gfxPoint.Update();
                    break;
            }
        }
    }
}
