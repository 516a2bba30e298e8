using System;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Core.Data.Programs.Commands;

namespace FennoVan.Core.Data.Programs.Calibration
{
    /// <summary>
    /// ActivateCalibrationCommand refers to a command to activate a calibration method in the program.
    /// </summary>
    [Serializable]
    public class ActivateCalibrationCommand : Command
    {
        /// <summary>
        /// Gets or sets the calibration <see cref="BfKey" />.
        /// </summary>
        public BfKey Calibration { get; set; }
    }
}
