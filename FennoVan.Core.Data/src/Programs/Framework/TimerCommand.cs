using System;
using FennoVan.Core.Data.Programs.Commands;

namespace FennoVan.Core.Data.Programs.Framework
{
    /// <summary>
    ///     This <see cref="Command" /> will wait until x Seconds has passed
    /// </summary>
    [Serializable]
    public class TimerCommand : Command
    {
        /// <summary>
        ///     The amount of seconds to wait
        /// </summary>
        public double WaitTime { get; set; }
    }
}
