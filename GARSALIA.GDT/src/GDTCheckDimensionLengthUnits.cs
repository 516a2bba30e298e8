using GARSALIA.Core;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a GDT \ Tolerance check that can have a variety of conditions satisfied.
   /// </summary>
   public abstract class GDTCheckDimensionLengthUnits : GDTCheckDimension
   {
      public GDTCheckDimensionLengthUnits() : base() { }
      public GDTCheckDimensionLengthUnits(GDTCheckDimensionLengthUnits source) : base()
      {
         Set(source, null);
      }

      /// <summary>
      /// This tolerance is a length, so it uses the length factor and ignores the angle factor.
      /// </summary>
      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         Tolerance?.Scale(sLength);
      }

   }

}
