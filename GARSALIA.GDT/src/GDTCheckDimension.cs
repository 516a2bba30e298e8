using GARSALIA.Core;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a GDT \ Tolerance check that can have a variety of conditions satisfied.
   /// </summary>
   public abstract class GDTCheckDimension : GDTCheck
   {

      /// <summary>
      /// The tolerance.
      /// </summary>
      public GDTDimensionTol Tolerance
      {
         get; set;
      }

      public GDTCheckDimension() : base() { }
      public GDTCheckDimension(GDTCheckDimension source) : base()
      {
         Set(source, null);
      }

      /// <summary>
      /// The tolerance object is copied rather than shared, so later scaling of one check does not
      /// change the other; a null tolerance stays null.
      /// </summary>
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckDimension check = source as GDTCheckDimension;
         Tolerance = check?.Tolerance?.MakeCopy();
      }

      public override string ToString()
      {
         return base.ToString() + ", Tolerance: " + Tolerance?.ToString();
      }

      public override void Dump(string indent, LogMethod logger)
      {
         base.Dump(indent, logger);
         indent += "   ";

         // Nothing is logged for the tolerance when it is null.
         Tolerance?.Dump(indent, logger);
         return;
      }

   }

}
