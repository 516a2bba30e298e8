using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a basic GDT check.
   /// </summary>
   public abstract class GDTCheckBasicTol : GDTCheck
   {
      /// <summary>
      /// The basic tolerance value.
      /// </summary>
      public double Tolerance
      {
         get; set;
      }

      public GDTCheckBasicTol() : base() { }
      public GDTCheckBasicTol(GDTCheckBasicTol source)
      {
         Set(source, null);
      }

      /// <summary>
      /// Base fields are copied first; a source of another type sets Tolerance to 0.0 instead of
      /// leaving the old value.
      /// </summary>
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckBasicTol check = source as GDTCheckBasicTol;
         Tolerance = check?.Tolerance ?? 0.0;
      }

      /// <summary>
      /// To string.
      /// </summary>
      /// <returns>a string representing this object.</returns>
      public override string ToString()
      {
         string format = GDTBase.DoubleFormatString;
         return base.ToString() + ", Tolerance: " + Tolerance.ToString(format);
      }

      /// <summary>
      /// Scale
      /// </summary>
      /// <param name="sLength">in</param>
      /// <param name="sAngle">in</param>
      /// <param name="reuseMgr">in: manager to track reused objects.</param>
      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         // Tolerance is a length, so only the length factor applies; for example 0.05 with sLength
         // 25.4 becomes 1.27.
         Tolerance *= sLength;
         return;
      }

      /// <summary>
      /// Each level of the hierarchy writes its own lines after the base ones, indented three
      /// spaces further.
      /// </summary>
      public override void Dump(string indent, LogMethod logger)
      {
         string format = GDTBase.DoubleFormatString;
         base.Dump(indent, logger);
         indent += "   ";

         logger(indent + "Tolerance: " + Tolerance.ToString(format));
         return;
      }

   }


}
