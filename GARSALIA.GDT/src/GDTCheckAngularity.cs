using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents the GDT Angularity check.
   /// </summary>
   public class GDTCheckAngularity : GDTCheckOrientation
   {

      /// <summary>
      /// All data and copying come from the orientation base; this type only tells angularity
      /// apart.
      /// </summary>
      public GDTCheckAngularity() : base() { }
      public GDTCheckAngularity(GDTCheckAngularity source) : base()
      {
         Set(source, null);
      }
   }


}
