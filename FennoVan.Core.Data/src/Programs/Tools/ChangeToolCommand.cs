using System;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Tools
{
    /// <summary>
    ///     This <see cref="Command" /> contains the logic to perform a tool change
    /// </summary>
    [Serializable]
    public class ChangeToolCommand : Command
    {
        /// <summary>
        ///     The tool to change to
        /// </summary>
        public BfKey Tool { get; set; }

        /// <summary>
        ///     The robot to hold the tool
        /// </summary>
        public BfKey Robot { get; set; }
    }
}
