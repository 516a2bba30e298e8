/*
 * Bit-flag roles valued 1 to 16; Standard combined with Admin gives 17.
 */
using System;

namespace LanreFen.FennoVan.Core.Framework
{
    [Flags]
    public enum UserRole
    {
        Standard = 1 << 0,
        Advanced = 1 << 1,
        Professional = 1 << 2,
        Support = 1 << 3,
        Admin = 1 << 4,
    }
}
