using System;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;
using System.Collections.Generic;

namespace FennoVan.Core.Data.Programs.Synchronization
{
    /// <summary>
    ///     The <see cref="Command" /> used in a program to wait for others to get executed
    /// </summary>
    [Serializable]
    public class SyncCommand : Command
    {
        /// <summary>
        ///     The commands to await in this <see cref="SyncCommand " />
        /// </summary>
        public List<BfKey> CommandsToAwait { get; } = new List<BfKey>();
    }
}
