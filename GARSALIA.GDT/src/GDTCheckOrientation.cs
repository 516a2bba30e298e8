/*
 * Base for orientation checks, adding a zone type, a direction and an optional cross-section
 * criteria on top of the tolerance and material modifier. Set copies these from another
 * orientation check or resets them to defaults, Scale adjusts only the length-valued criteria, and
 * ToString and Dump append the new values after the base output.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A base class that represents a basic GDT Orientation check.
   /// </summary>
   public abstract class GDTCheckOrientation : GDTCheckBasicTolWithMatMod
   {
      /// <summary>
      /// The Zone type.
      /// </summary>
      public GDTOrientationZoneType ZoneType
      {
         get; set;
      }
      /// <summary>
      /// The direction the tolerance zone(s) are in.
      /// </summary>
      public NUnitVector Direction
      {
         get; set;
      }
      /// <summary>
      /// The cross-section criteria for this check.  Use null if there is no cross-section criteria.
      /// </summary>
      public double? CrossSectionCriteria
      {
         get; set;
      }

      public GDTCheckOrientation() : base() { }
      public GDTCheckOrientation(GDTCheckOrientation source) : base()
      {
         Set(source, null);
      }
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckOrientation check = source as GDTCheckOrientation;
         // A source that is not an orientation check resets the zone type to Planar and the
         // direction and criteria to null; the direction is taken through MakeCopy instead of
         // assigning the source's reference.
         ZoneType = check?.ZoneType ?? GDTOrientationZoneType.Planar;
         Direction = check?.Direction?.MakeCopy();
         CrossSectionCriteria = check?.CrossSectionCriteria;
      }

      public override string ToString()
      {
         string retStr = base.ToString() + string.Format(", ZoneType: {0}",
            ZoneType) + ", Direction: " + (Direction?.ToString() ?? "null") +
            ", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
         return retStr;
      }

      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         // This override leaves ZoneType and Direction as they are; only a present criteria is
         // multiplied by sLength, so 1.5 with sLength 10 becomes 15.
         if(CrossSectionCriteria.HasValue)
         {
            CrossSectionCriteria = CrossSectionCriteria * sLength;
         }
         return;
      }


      public override void Dump(string indent, LogMethod logger)
      {
         base.Dump(indent, logger);
         // The string is a local copy, so the extra three spaces nest these lines under the base's
         // output without affecting the caller's indent.
         indent += "   ";

         logger(indent + string.Format("ZoneType: {0}", ZoneType));
         logger(indent + "Direction: " + (Direction?.ToString() ?? "null"));
         logger(indent + "CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
         return;
      }

   }


}
