using System;
using FennoVan.Core.Data.Programs.Commands;
using FennoVan.Core.Data.Programs.Framework;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Statements
{
    /// <summary>
    ///     This <see cref="Command" /> will result in if / else commands to be added.
    ///     If / Else commands should be added as children
    /// </summary>
    [Serializable]
    public class IfCommand : ConditionCommand
    {
    }
}
