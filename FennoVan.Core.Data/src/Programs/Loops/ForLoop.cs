using System;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Loops
{
    /// <summary>
    ///     This <see cref="Command" /> represents a for loop.
    /// </summary>
    [Serializable]
    public class ForLoop : Command
    {
        /// <summary>
        ///     The start value of the loop.
        /// </summary>
        public int StartValue { get; set; }

        /// <summary>
        ///     The end value of the loop.
        /// </summary>
        public int EndValue { get; set; }

        /// <summary>
        ///     The value that the <see cref="StartValue" /> is incremented by per iteration.
        /// </summary>
        public int Increment { get; set; }
    }
}
