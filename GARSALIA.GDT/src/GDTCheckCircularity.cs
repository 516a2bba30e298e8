/*
 * Represents a circularity check carrying the inherited tolerance and an optional cross-section
 * criteria; Set, Scale, ToString and Dump each run the base version first and then handle the
 * criteria.
 */
using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a GDT Circularity check.
   /// </summary>
   public class GDTCheckCircularity : GDTCheckBasicTol
   {
      /// <summary>
      /// The cross-section criteria for this check.  Use null if there is no cross-section criteria.
      /// </summary>
      public double? CrossSectionCriteria
      {
         get; set;
      }

      public GDTCheckCircularity() : base() { }
      public GDTCheckCircularity(GDTCheckCircularity source) : base()
      {
         Set(source, null);
      }
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         // When source is not a circularity check the cast gives null and the criteria is cleared
         // to null.
         GDTCheckCircularity check = source as GDTCheckCircularity;
         CrossSectionCriteria = check?.CrossSectionCriteria;
      }

      public override string ToString()
      {
         return base.ToString() + ", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
      }

      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         // Only a present criteria is scaled, and only by the length factor, since sAngle is not
         // used here: 0.5 with sLength 2 becomes 1.0.
         if(CrossSectionCriteria.HasValue)
         {
            CrossSectionCriteria = CrossSectionCriteria * sLength;
         }
         
      }

      public override void Dump(string indent, LogMethod logger)
      {
         base.Dump(indent, logger);
         indent += "   ";

         logger(indent + "CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
         return;
      }

   }


}
