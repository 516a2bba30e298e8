using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using System.Collections.Generic;

namespace FennoVan.Backend.Common.Motions
{
    /// <summary>
    /// Looks up stored motions and the machines and sensors they may use.
    /// </summary>
    public interface IMotionManager
    {
        /// <summary>
        /// Returns the motion stored under the given id.
        /// </summary>
        IMotion GetMotion(BfKey id);

        /// <summary>
        /// Gets the identifiers of all machines.
        /// </summary>
        /// <returns></returns>
        List<BfKey> GetAllMachines();

        /// <summary>
        /// Gets the identifiers of all sensors.
        /// </summary>
        /// <returns></returns>
        List<BfKey> GetAllSensors();
    }
}
