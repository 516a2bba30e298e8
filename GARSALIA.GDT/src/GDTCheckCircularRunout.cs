/*
 * Holds a circular runout check's tolerance plus an optional cross-section criteria, and extends
 * the base chain for copying, length scaling and text output. Each override calls the base version
 * first, so the inherited tolerance is handled before the criteria is touched.
 */
using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a GDT Circular Runout check.
   /// </summary>
   public class GDTCheckCircularRunout : GDTCheckBasicTol
   {
      /// <summary>
      /// The cross-section criteria for this check.  Use null if there is no cross-section criteria.
      /// </summary>
      public double? CrossSectionCriteria
      {
         get; set;
      }

      public GDTCheckCircularRunout() : base() { }
      public GDTCheckCircularRunout(GDTCheckCircularRunout source) : base()
      {
         Set(source, null);
      }
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckCircularRunout check = source as GDTCheckCircularRunout;
         // A source of any other type makes the cast give null, so the criteria is cleared to null
         // rather than keeping its old value.
         CrossSectionCriteria = check?.CrossSectionCriteria;
      }


      public override string ToString()
      {
         return base.ToString() + ", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
      }

      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         // Null means no criteria and stays null; a value of 2.0 with sLength 25.4 becomes 50.8.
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
