using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a composite GDT Surface proflie check.
   /// </summary>
   public class GDTCheckCompositeSurfaceProfile : GDTCheckComposite
   {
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

      public GDTCheckCompositeSurfaceProfile() : base() { }
      /// <summary>
      /// This constructor takes a line-profile source; Set then picks up its outer tolerances and
      /// ignores its direction and cross-section.
      /// </summary>
      public GDTCheckCompositeSurfaceProfile(GDTCheckCompositeLineProfile source) : base()
      {
         Set(source, null);
      }
      /// <summary>
      /// A surface-profile source is preferred; otherwise outer values come from a line-profile
      /// source, and any other type gives null.
      /// </summary>
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckCompositeSurfaceProfile surfCheck = source as GDTCheckCompositeSurfaceProfile;
         GDTCheckCompositeLineProfile check = source as GDTCheckCompositeLineProfile;
         // When a surface-profile source has a null value, the line-profile cast is also null, so
         // the result is null either way.
         OuterTolerance = surfCheck?.OuterTolerance ?? check?.OuterTolerance;
         OuterToleranceLowerTier = surfCheck?.OuterToleranceLowerTier ?? check?.OuterToleranceLowerTier;
      }

      public override string ToString()
      {
         string retStr = base.ToString() + ", OuterTolerance: " + (OuterTolerance?.ToString() ?? "null") +
            ", OuterToleranceLowerTier: " + (OuterToleranceLowerTier?.ToString() ?? "null");
         return retStr;
      }

      /// <summary>
      /// Only present values are scaled, so null outer tolerances stay absent.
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
         return;
      }


      public override void Dump(string indent, LogMethod logger)
      {
         base.Dump(indent, logger);
         indent += "   ";

         logger(indent + "OuterTolerance: " + (OuterTolerance?.ToString() ?? "null"));
         logger(indent + "OuterToleranceLowerTier: " + (OuterToleranceLowerTier?.ToString() ?? "null"));
         return;
      }

   }


}
