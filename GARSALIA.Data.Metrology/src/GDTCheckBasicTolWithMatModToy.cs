using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Top of the hierarchy for all GDT checks that have basic style tolerances and modifiers
    /// </summary>
    [Serializable()]
    public abstract class GDTCheckBasicTolWithMatModToy : GDTCheckBasicTolToy
    {
        //This is in place to fix a bug where many(all?) GDTCheckToys could have Modifier == Largest material condition.  The modifier should only exist on basic tol/mat mod style checks
        //If this is causing issues later, just remove it.  This was placed in September, 2016.
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        { 
            // Loaded files that carry Max are reset to None and marked changed so the fix gets
            // saved. This needs GetBuilding to be non-null when deserialization ends.
            if (Mod == GDTMatMod.Max)
            {
                Mod = GDTMatMod.None;
                GetBuilding().OnThingChanged(this, true, true);
            }
        }

        GDTMatMod mod;
        public GDTMatMod Mod
        {
            get { return mod; }
            set => mod = value;
        }

        public GDTCheckBasicTolWithMatModToy() : base() { }

        public GDTCheckBasicTolWithMatModToy(GDTCheckBasicTolWithMatModToy source)
        { 
            Set(source);
        }

        /// <summary>
        /// A source without a modifier gives None.
        /// </summary>
        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            GDTCheckBasicTolWithMatModToy bt = source as GDTCheckBasicTolWithMatModToy;
            Mod = bt?.Mod ?? GDTMatMod.None;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(", Mod: {0}", Mod);
        }
    }
}
