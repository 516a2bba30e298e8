using System;
using FennoVan.Core.Data.Programs.Commands;
using FennoVan.Core.Data.Programs.Framework;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Wait
{
    /// <summary>
    ///     This <see cref="Command" /> will wait serval conditions before continuing.
    /// </summary>
    [Serializable]
    public class WaitCommand : ConditionCommand
    {
    }
}
