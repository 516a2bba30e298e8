/*
 * Bit-flag licenses: Viewer is 1 and Full is 2, so both together give 3.
 */
using System;

namespace LanreFen.FennoVan.Core.Framework
{
    [Flags]
    public enum License
    {
        Viewer = 1 << 0,
        Full = 1 << 1
    }
}
