/*
 * Static extension helpers for conversions. They convert colours between System.Drawing's 0–255
 * channels and HPS's 0–1 float channels. They move points, vectors and window positions between
 * GARSALIA's double-based types and HPS's float-based types, and map projection enums both ways.
 * Validate swaps degenerate bounding kits for a unit sphere, and two formatters render key paths
 * as text. The Safe wrappers skip null objects and those whose Type() is None, and log failures
 * with the caller instead of throwing.
 */
using System;
using System.Drawing;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Conversions between System.Drawing, GARSALIA geometry types and HPS types, plus wrappers that
    /// catch and log failures on stale HPS objects.
    /// </summary>
    internal static class ExtensionMethods
    {
        /// <summary>
        /// One logger is shared by all the Safe wrappers below, so their warnings appear under a
        /// single name.
        /// </summary>
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Graphics ExtensionMethods");
        #region Color

        //====================================================================================
        public static HPS.RGBAColor GetHPSColorRGBA(this System.Drawing.Color clr)
        {
            // Each 0–255 channel is divided by 255.0 to land in [0,1]; for example, R = 128
            // becomes about 0.502.
            return new HPS.RGBAColor((float)(clr.R / 255.0), (float)(clr.G / 255.0), (float)(clr.B / 255.0), (float)(clr.A / 255.0));
        }

        //====================================================================================
        public static HPS.RGBColor GetHPSColorRGB(this System.Drawing.Color clr)
        {
            return new HPS.RGBColor((float)(clr.R / 255.0), (float)(clr.G / 255.0), (float)(clr.B / 255.0));
        }

        //====================================================================================
        public static System.Drawing.Color GetColor(this HPS.RGBAColor clr)
        {
            // Math.Round makes the round trip exact: 0.502 * 255 = 128.01 becomes 128. Channels
            // must lie in [0,1], because Color.FromArgb throws for components outside 0–255.
            return System.Drawing.Color.FromArgb((int)Math.Round(clr.alpha * 255f), (int)Math.Round(clr.red * 255f), (int)Math.Round(clr.green * 255f), (int)Math.Round(clr.blue * 255f));
        }

        //====================================================================================
        public static System.Drawing.Color GetColor(this HPS.RGBColor clr)
        {
            // The three-argument FromArgb gives a fully opaque colour, because RGBColor carries no
            // alpha.
            return System.Drawing.Color.FromArgb((int)Math.Round(clr.red * 255f), (int)Math.Round(clr.green * 255f), (int)Math.Round(clr.blue * 255f));
        }
        #endregion

        #region Vector, Point, WorldPoint

        //====================================================================================
        public static NVector GetNVector(this HPS.Point pt)
        {
            return new NVector(pt.x, pt.y, pt.z);
        }

        //====================================================================================
        public static NVector GetNVector(this HPS.WorldPoint pt)
        {
            return new NVector(pt.x, pt.y, pt.z);
        }

        //====================================================================================
        public static NPoint GetNPoint(this HPS.Point pt)
        {
            return new NPoint(pt.x, pt.y, pt.z);
        }

        //====================================================================================
        public static NPoint GetNPoint(this HPS.WorldPoint pt)
        {
            // Goes through GetNVector and NPoint's vector constructor instead of reading the
            // components directly.
            return new NPoint(pt.GetNVector());
        }

        //====================================================================================
        public static HPS.Point GetHPSPoint(this NVector v)
        {
            // Narrowing from double to float keeps only about seven significant digits, so large
            // world coordinates lose precision on the way into HPS.
            return new HPS.Point((float)v.x, (float)v.y, (float)v.z);
        }

        //====================================================================================
        public static HPS.Point GetHPSPoint(this HPS.WindowPoint wp)
        {
            return new HPS.Point(wp.x, wp.y, wp.z);
        }

        //====================================================================================
        public static HPS.Point GetHPSPoint(this NPoint pt)
        {
            return new HPS.Point((float)pt.x, (float)pt.y, (float)pt.z);
        }

        //====================================================================================
        public static HPS.Vector GetHPSVector(this NUnitVector v)
        {
            // The unit vector is cast to NVector to reach its components.
            var convV = (NVector)v;
            return new HPS.Vector((float)convV.x, (float)convV.y, (float)convV.z);
        }

        //====================================================================================
        public static HPS.Vector GetHPSVector(this NVector v)
        {
            return new HPS.Vector((float)v.x, (float)v.y, (float)v.z);
        }

        //====================================================================================
        public static HPS.Vector GetHPSVector(this NPoint pt)
        {
            return new HPS.Vector((float)pt.x, (float)pt.y, (float)pt.z);
        }

        //====================================================================================
        public static NUnitVector GetNUnitVector(this HPS.Vector v)
        {
            return new NUnitVector(v.x, v.y, v.z);
        }

        //====================================================================================
        public static HPS.WorldPoint GetHPSWorldPoint(this NPoint pt)
        {
            return new HPS.WorldPoint(pt.GetHPSPoint());
        }

        //====================================================================================
        public static HPS.WorldPoint GetHPSWorldPoint(this NVector v)
        {
            return new HPS.WorldPoint(v.GetHPSPoint());
        }
        #endregion

        #region Rect
        //====================================================================================
        public static HPS.Rectangle GetHPSRect(this WindowRect wr)
        {
            // The HPS rectangle takes its arguments in the order left, right, bottom, top, which
            // differs from the usual left, top, right, bottom order.
            return new HPS.Rectangle(wr.Left, wr.Right, wr.Bottom, wr.Top);
        }
        #endregion

        #region Position

        //====================================================================================
        public static NVector GetNVector(this WindowPos wp)
        {
            // Window positions are 2D, so z is set to 0 here and dropped by GetWindowPos.
            return new NVector(wp.x, wp.y, 0);
        }

        //====================================================================================
        public static WindowPos GetWindowPos(this NVector v)
        {
            return new WindowPos { x = (float)v.x, y = (float)v.y };
        }

        //====================================================================================
        public static HPS.Point GetHPSPoint(this WindowPos wp)
        {
            return new HPS.Point(wp.x, wp.y, 0);
        }

        //====================================================================================
        public static WindowPos GetWindowPos(this HPS.Point p)
        {
            return new WindowPos { x = p.x, y = p.y };
        }
        #endregion

        #region Projection
        //====================================================================================
        public static Projection GetGARSALIAProjection(this HPS.Camera.Projection p)
        {
            // Any HPS projection other than Orthographic, Stretched for example, maps to
            // Perspective.
            switch (p)
            {
                case HPS.Camera.Projection.Orthographic: return Projection.Ortho;
                case HPS.Camera.Projection.Perspective:
                default: return Projection.Perspective;
            }
        }

        //====================================================================================
        public static HPS.Camera.Projection GetHPSProjection(this Projection p)
        {
            // Any GARSALIA projection other than Ortho falls back to HPS Perspective.
            switch (p)
            {
                case Projection.Ortho: return HPS.Camera.Projection.Orthographic;
                case Projection.Perspective:
                default: return HPS.Camera.Projection.Perspective;
            }
        }
        #endregion

        //====================================================================================
        public static T CheckHPSObject<T>(this T obj) where T : HPS.Object
        {
            // nothing to do yet, but this is supposed to be a way for us to quickly detect when HPS objects get
            //  moved (which is fatal)
            return obj;
        }

        #region Bounding
        //--------------------------------------------------------------------
        private static HPS.BoundingKit GetDefaultBoundingKit(HPS.Point center)
        {
            // The fallback volume is a sphere of radius 1 around the given centre, so later view
            // fitting still gets a non-zero size.
            var bk = new HPS.BoundingKit();
            bk.SetVolume(new HPS.SimpleSphere(new HPS.Point(center), 1.0f));
            return bk;
        }

        //====================================================================================
        public static HPS.BoundingKit Validate(this HPS.BoundingKit bk, string desc = null)
        {
            // chances are pretty good that we'll crash if we end up creating a weird bounding vol (or if the
            //  ShowVolume(...) call fails)
            if (desc == null) desc = "unknown";
            // The desc text is only defaulted. A null kit is replaced with the unit sphere at the
            // origin.
            if (bk == null) return GetDefaultBoundingKit(new HPS.Point(0, 0, 0));
            HPS.SimpleSphere rangeSphere;
            HPS.SimpleCuboid rangeCuboid;
            // If ShowVolume reports no volume, the out values are not usable, so the code falls
            // back before reading them.
            if (!bk.ShowVolume(out rangeSphere, out rangeCuboid)) return GetDefaultBoundingKit(new HPS.Point(0, 0, 0));
            // A sphere radius of 1e-14 or less counts as collapsed, but its centre is kept so the
            // fallback stays near the geometry.
            if (rangeSphere.radius <= 1e-14) return GetDefaultBoundingKit(rangeSphere.center);
            // The box is degenerate only when all three extents are 1e-14 or less. A flat box with
            // even one real extent passes unchanged.
            if ((rangeCuboid.max.x - rangeCuboid.min.x <= 1e-14) &&
                (rangeCuboid.max.y - rangeCuboid.min.y <= 1e-14) &&
                (rangeCuboid.max.z - rangeCuboid.min.z <= 1e-14))
            {
                return GetDefaultBoundingKit(rangeSphere.center);
            }
            return bk;
        }
        #endregion

        #region HPS objects
        //====================================================================================
        public static string FormatKeyPath(this HPS.KeyPath keyPath)
        {
            HPS.Key[] keys = null;
            // With a null path, keys stays null and the array overload returns "".
            keyPath?.ShowKeys(out keys);
            return FormatKeyPath(keys);
        }

        //====================================================================================
        public static string FormatKeyPath(this HPS.Key[] keys)
        {
            // per HSP help: "the last key in the path is the master of all preceding keys."... so here is the
            //  path leading from the current location in the graph to the one referenced by the last key.
            if (keys == null || keys.Length == 0) return "";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool isFirst = true;
            foreach (var key in keys)
            {
                if (!isFirst) sb.Append(", ");
                isFirst = false;
                // Only segment keys have a name. Other keys render as "(TypeName)", so a path may
                // read "parts(SegmentKey), (ShellKey)".
                string kName = (key as HPS.SegmentKey)?.Name() ?? "";
                sb.Append(kName).Append("(").Append(key.GetType().Name).Append(")");
            }
            return sb.ToString();
        }

        //====================================================================================
        public static IntPtr GetInstanceIDSafe(this HPS.Object obj)
        {
            // IntPtr.Zero is returned for null objects, for objects of type None and for calls
            // that throw, so callers cannot tell these cases apart.
            IntPtr retInstID = System.IntPtr.Zero;
            try
            {
                if (obj != null && obj.Type() != HPS.Type.None) retInstID = obj.GetInstanceID();
            }
            catch (Exception ex)
            {
                // The warning names the caller through DebuggingTools.WhoCalledMe and is not
                // rethrown, so the caller carries on with IntPtr.Zero.
                logger.Warn("attempt to query instance ID on invalid HPS object from " + GARSALIA.Core.DebuggingTools.WhoCalledMe() + ", " + ex.Message);
                retInstID = System.IntPtr.Zero;
            }
            return retInstID;
        }

        //====================================================================================
        public static void DeleteSafe(this HPS.Key key)
        {
            try
            {
                // The Type() check skips keys that HPS already reports as None. Any exception from
                // Type() or Delete() is logged and swallowed.
                if (key != null && key.Type() != HPS.Type.None) key.Delete();
            }
            catch (Exception ex)
            {
                logger.Warn("attempt to delete invalid HPS key object from " + GARSALIA.Core.DebuggingTools.WhoCalledMe() + ", " + ex.Message);
            }
        }

        //====================================================================================
        public static void FindSafe(this HPS.SegmentKey key, HPS.SearchOptionsKit kit, out HPS.SearchResults result)
        {
            // result starts as null and stays null when the key is invalid or Find throws, so
            // callers must check it for null.
            result = null;
            try
            {
                if (key != null && key.Type() != HPS.Type.None) key.Find(kit, out result);
            }
            catch (Exception ex)
            {
                logger.Warn("attempt to Find using invalid HPS segment object from " + GARSALIA.Core.DebuggingTools.WhoCalledMe() + ", " + ex.Message);
            }
        }

        //====================================================================================
        public static void FindSafe(this HPS.SegmentKey key, HPS.Search.Type type, HPS.Search.Space space, out HPS.SearchResults result)
        {
            // Same contract as the options-kit overload: result is null unless Find succeeds on a
            // valid segment.
            result = null;
            try
            {
                if (key != null && key.Type() != HPS.Type.None) key.Find(type, space, out result);
            }
            catch (Exception ex)
            {
                logger.Warn("attempt to Find using invalid HPS segment object from " + GARSALIA.Core.DebuggingTools.WhoCalledMe() + ", " + ex.Message);
            }
        }

        //====================================================================================
        public static void DeleteSafe(this HPS.View view)
        {
            try
            {
                // Same checks and logging as the key overload, applied to an HPS view.
                if (view != null && view.Type() != HPS.Type.None) view.Delete();
            }
            catch (Exception ex)
            {
                logger.Warn("attempt to delete invalid HPS view object from " + GARSALIA.Core.DebuggingTools.WhoCalledMe() + ", " + ex.Message);
            }
        }

        //====================================================================================
        public static void DeleteSafe(this HPS.Model model)
        {
            try
            {
                // Same checks and logging as the key overload, applied to an HPS model.
                if (model != null && model.Type() != HPS.Type.None) model.Delete();
            }
            catch (Exception ex)
            {
                logger.Warn("attempt to delete invalid HPS model object from " + GARSALIA.Core.DebuggingTools.WhoCalledMe() + ", " + ex.Message);
            }
        }
        #endregion

		//====================================================================================
		public static string FormatAsString(this HPS.KeyPath kp)
		{
			// A null path becomes the literal text "null" instead of an exception.
			if (kp == null) return "null";

			var sb = new System.Text.StringBuilder();
			// The output starts with the key count, followed by each key's HPS type, for example
			// "2 keys, SegmentKey, IncludeKey".
			sb.Append(string.Format("{0} keys", kp.Size()));

			HPS.Key[] keys;
			kp.ShowKeys(out keys);
			if (keys.HasElements())
			{
				foreach (var k in keys)
				{
					sb.Append(", ");
					if (k == null) sb.Append("null");
					else sb.Append(k.Type().ToString());
				}
			}

			return sb.ToString();
		}
	}
}
