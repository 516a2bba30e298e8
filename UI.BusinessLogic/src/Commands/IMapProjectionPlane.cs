using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Used for commands that keep a projection plane in step with the building.
    /// </summary>
    public interface IMapProjectionPlane
    {
        /// <summary>
        /// Requests a projection plane.  Will either recreate or return the existing one if it exists.  Return is just in case, but
        /// nothing will be in the building tree after, given the way this works.
        /// </summary>
        /// <param name="facade"></param>
        /// <returns></returns>
        Task<PlaneToy> SyncProjectionPlane(IFacade facade);

        /// <summary>
        /// Gets or sets the projection planes synce.
        /// </summary>
        /// <value>
        /// The projection planes synce.
        /// </value>
        bool ProjectionPlanesSynced { get; set; }
    }
}
