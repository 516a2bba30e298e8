using System;
using FennoVan.Core.Data.Programs.Commands;
using FennoVan.Core.Data.Programs.Framework;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Loops
{
    /// <summary>
    ///     This <see cref="Command" /> represents a while loop.
    /// </summary>
    [Serializable]
    public class WhileLoop : ConditionCommand
    {
    }
}
