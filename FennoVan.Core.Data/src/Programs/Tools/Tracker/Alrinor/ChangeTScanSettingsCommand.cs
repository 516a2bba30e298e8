using System;
using FennoVan.Core.Data.Programs.Commands;
using FennoVan.Core.Data.Tools.Tracker.Alrinor;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Tools.Tracker.Alrinor
{
    /// <summary>
    ///     This <see cref="Command" /> contains the logic to change the settings of a Alrinor TScan.
    /// </summary>
    [Serializable]
    public class ChangeTScanSettingsCommand : Command
    {
        /// <summary>The tool to change the settings for.</summary>
        public BfKey Tool { get; set; }

        /// <summary>The settings to change to.</summary>
        public AlrinorTScanSettings Settings { get; set; }
    }
}
