/*
 * Frame toy for the world frame; it reports itself as computed and otherwise behaves as its
 * FrameToy base.
 */
using System;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class WorldFrameToy : FrameToy
    {
        public override string DescriptiveName => Strings.World_Frame;

        public override bool IsComputed => true;

        public WorldFrameToy()
        {
        }

        public WorldFrameToy( WorldFrameToy source )
        {
            Set( source );
        }
    }
}
