using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A class that represents a generic composite GDT location check.
   /// </summary>
   public abstract class GDTCheckComposite : GDTCheckBasicTol
   {
      /// <summary>
      /// The lower-tier tolerance.  The tolerance (viz. refined object) is inherited from BasicTol.
      /// </summary>
      public double ToleranceLowerTier
      {
         get; set;
      }

      /// <summary>
      /// Impact on primary datums (yeah, yeah, I know that 'alignment' is a better phrase)
      /// </summary>
      public bool PrimaryDatums
      {
         get; set;
      }

      /// <summary>
      /// Impact on secondary datums (yeah, yeah, I know that 'alignment' is a better phrase)
      /// </summary>
      public bool SecondaryDatums
      {
         get; set;
      }

      /// <summary>
      /// Impact on tertiary datums (yeah, yeah, I know that 'alignment' is a better phrase)
      /// </summary>
      public bool TertiaryDatums
      {
         get; set;
      }

      public GDTCheckComposite() : base() { }
      public GDTCheckComposite(GDTCheckComposite source) : base()
      {
         Set(source, null);
      }
      /// <summary>
      /// Tolerance itself is copied by the base; only the lower tier and datum flags are set here,
      /// defaulting to 0.0 and false for other source types.
      /// </summary>
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckComposite check = source as GDTCheckComposite;
         ToleranceLowerTier = check?.ToleranceLowerTier ?? 0.0;
         PrimaryDatums = check?.PrimaryDatums ?? false;
         SecondaryDatums = check?.SecondaryDatums ?? false;
         TertiaryDatums = check?.TertiaryDatums ?? false;
      }

      public override string ToString()
      {
         string format = GDTBase.DoubleFormatString;
         string retStr = base.ToString() + string.Format(", ToleranceLowerTier: {0}, PrimaryDatums: {1}, SecondaryDatums: {2}, TertiaryDatums: {3}",
            ToleranceLowerTier.ToString(format), PrimaryDatums, SecondaryDatums, TertiaryDatums);
         return retStr;
      }

      public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
      {
         base.Scale(sLength, sAngle, reuseMgr);
         // The upper tier is scaled by the base call; the lower tier is a length too, so both
         // tiers keep their ratio, for example 0.2 and 0.05 with factor 10 become 2.0 and 0.5.
         ToleranceLowerTier *= sLength;
         return;
      }


      /// <summary>
      /// Lower-tier and datum lines follow the tolerance line written by the base.
      /// </summary>
      public override void Dump(string indent, LogMethod logger)
      {
         string format = GDTBase.DoubleFormatString;
         base.Dump(indent, logger);
         indent += "   ";

         logger(indent + "Tolerance Lower Tier: " + ToleranceLowerTier.ToString(format));
         logger(indent + "PrimaryDatums: " + PrimaryDatums.ToString());
         logger(indent + "SecondaryDatums: " + SecondaryDatums.ToString());
         logger(indent + "TertiaryDatums: " + TertiaryDatums.ToString());
         return;
      }

   }

}
