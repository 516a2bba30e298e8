using GARSALIA.Core;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a GDT \ Tolerance check that can have a variety of conditions satisfied.
   /// </summary>
   public abstract class GDTCheckDimensionAngleUnits : GDTCheckDimension
   {
      public GDTCheckDimensionAngleUnits() : base() { }
      public GDTCheckDimensionAngleUnits(GDTCheckDimensionAngleUnits source) : base()
      {
         Set(source, null);
      }
      /// <summary>
      /// This tolerance is angular, so it uses the angle factor and ignores the length factor.
      /// </summary>
      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         Tolerance?.Scale(sAngle);
      }

   }

}
