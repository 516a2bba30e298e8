using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Programs.Commands;

namespace FennoVan.Core.Data.Programs.Framework
{
    /// <summary>
    ///     This <see cref="Command" /> is used in Programical condition like `If` or `While`
    /// </summary>
    [Serializable]
    public class ConditionCommand : Command
    {
        /// <summary>
        ///     A List of conditions to be evaluated
        /// </summary>
        public List<Command> Conditions { get; set; } = new List<Command>();
    }
}
