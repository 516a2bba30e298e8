/*
 * Holds the material modifier for a datum reference, starting at None, with a copy constructor
 * that uses Set. After deserialization, a stored Maximum value is reset to None and the owning
 * building is told of the change.
 */
using GARSALIA.Data.Framework;
using GARSALIA.GDT;
using System;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class GDTMatModToy : MetrologyBuildingToy
    {
        private GDTMatMod mod = GDTMatMod.None;

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // prior to this, we didn't account for the MMR case and the value for MMR got set to LMC
            if (this.Mod == GDTMatMod.Maximum)
            {
                this.Mod = GDTMatMod.None;
                // GetBuilding is dereferenced directly, so the toy must already belong to a
                // building when deserialization finishes.
                this.GetBuilding().OnThingChanged(this, true, true);
            }
        }

        public GDTMatMod Mod { get => this.mod; set => this.mod = value; }

        public GDTMatModToy()
        {
        }

        public GDTMatModToy(GDTMatModToy source) => this.Set(source);

        public void Set(GDTMatModToy source)
        {
            // A null source resets the modifier to None.
            this.Mod = source?.Mod ?? GDTMatMod.None;
        }

        public override string ToString() => this.GetType().Name + $", Mod: {this.Mod}";
    }
}
