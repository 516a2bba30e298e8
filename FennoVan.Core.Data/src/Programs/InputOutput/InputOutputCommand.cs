using System;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.InputOutput
{
    /// <summary>
    ///     This is the used as a base class for input and output commands
    /// </summary>
    [Serializable]
    public class InputOutputCommand : Command
    {
        /// <summary>
        ///     The robot to get the digital input port for
        /// </summary>
        public BfKey Robot { get; set; }

        /// <summary>
        ///     Index of digital port
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        ///     Indicates if this InputOutput port should be 'white or 'black'
        /// </summary>
        public bool State { get; set; }
    }
}
