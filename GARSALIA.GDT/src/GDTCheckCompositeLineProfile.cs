using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a composite GDT Line Profile check.
   /// </summary>
   public class GDTCheckCompositeLineProfile : GDTCheckComposite
   {

      /// <summary>
      /// The direction the tolerance zone(s) are in.
      /// </summary>
      public NUnitVector Direction
      {
         get; set;
      }

      /// <summary>
      /// The outer tolerance spacing.  Use null if there is no outer tolerance spacing.
      /// </summary>
      public double? OuterTolerance
      {
         get; set;
      }

      /// <summary>
      /// The Outer Tolerance Lower Tier.  Use null if there is no Outer Tolerance Lower Tier.
      /// </summary>
      public double? OuterToleranceLowerTier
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

      public GDTCheckCompositeLineProfile() : base() { }
      public GDTCheckCompositeLineProfile(GDTCheckCompositeLineProfile source) : base()
      {
         Set(source, null);
      }
      /// <summary>
      /// Direction is copied to avoid sharing; the outer tolerances and cross-section come across
      /// as null when the source is another type.
      /// </summary>
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckCompositeLineProfile check = source as GDTCheckCompositeLineProfile;
         Direction = check?.Direction?.MakeCopy();
         OuterTolerance = check?.OuterTolerance;
         OuterToleranceLowerTier = check?.OuterToleranceLowerTier;
         CrossSectionCriteria = check?.CrossSectionCriteria;
      }

      public override string ToString()
      {
         string format = GDTBase.DoubleFormatString;
         // With no direction the field prints empty, unlike the other nullable fields, which print
         // null.
         string dirString = "";
         if( Direction != null )
         {
            // Components use the shared number format, whereas the nullable doubles below use
            // default formatting.
            dirString = Direction.x.ToString(format) + "," + Direction.y.ToString(format) + "," + Direction.z.ToString(format);
         }
         string retStr = base.ToString() + ", Direction: " + dirString +
            ", OuterTolerance: " + (OuterTolerance?.ToString() ?? "null") + 
            ", OuterToleranceLowerTier: " + (OuterToleranceLowerTier?.ToString() ?? "null") +
            ", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
         return retStr;
      }

      /// <summary>
      /// Direction is a unit vector and is left unscaled; each optional length scales only when
      /// present so null keeps meaning absent.
      /// </summary>
      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         if(OuterTolerance.HasValue)
         {
            OuterTolerance = OuterTolerance * sLength;
         }
         if(OuterToleranceLowerTier.HasValue)
         {
            OuterToleranceLowerTier = OuterToleranceLowerTier * sLength;
         }
         if(CrossSectionCriteria.HasValue)
         {
            CrossSectionCriteria = CrossSectionCriteria * sLength;
         }
         return;
      }


      public override void Dump(string indent, LogMethod logger)
      {
         string format = GDTBase.DoubleFormatString;
         base.Dump(indent, logger);
         indent += "   ";

         // Formatted the same way as ToString so dumps and strings agree.
         string dirString = "";
         if( Direction != null )
         {
            dirString = Direction.x.ToString(format) + "," + Direction.y.ToString(format) + "," + Direction.z.ToString(format);
         }
         logger(indent + "Direction: " + dirString);
         logger(indent + "OuterTolerance: " + (OuterTolerance?.ToString() ?? "null"));
         logger(indent + "OuterToleranceLowerTier: " + (OuterToleranceLowerTier?.ToString() ?? "null"));
         logger(indent + "CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
         return;
      }

   }


}
