using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
   /// <summary>
   /// A base class that represents a basic GDT Orientation check that also has a material modifier.
   /// </summary>
   public abstract class GDTCheckBasicTolWithMatMod : GDTCheckBasicTol
   {
      /// <summary>
      /// The material modifier
      /// </summary>
      public GDTMatMod Mod
      {
         get; set;
      }

      public GDTCheckBasicTolWithMatMod() : base() { }
      public GDTCheckBasicTolWithMatMod(GDTCheckBasicTolWithMatMod source) : base()
      {
         Set(source, null);
      }
      /// <summary>
      /// A source lacking a material modifier resets Mod to None, so copying across check types
      /// never keeps a stale modifier.
      /// </summary>
      public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
      {
         base.Set(source, reuseMgr);
         GDTCheckBasicTolWithMatMod check = source as GDTCheckBasicTolWithMatMod;
         Mod = check?.Mod ?? GDTMatMod.None;
      }

      public override string ToString()
      {
         // The enum name is written, not its numeric value.
         return base.ToString() + string.Format(", Mod: {0}", Mod);
      }


      public override void Dump(string indent, LogMethod logger)
      {
         base.Dump(indent, logger);
         indent += "   ";

         logger(indent + "Mod: " + Mod.ToString());
         return;
      }

   }


}
