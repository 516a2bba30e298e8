using System.Collections.Generic;
using System.Threading.Tasks;

namespace UI.BusinessLogic.Facade
{
    /// <summary>
    /// 
    /// Signifies if a class should
    /// have it's ProcessBuildingnotifications function invoked when the 
    /// Facade ProcessBuildingNotifications function is invoked.
    /// 
    /// Necessary for classes that maintain a handful of Grips and update
    /// them properly when the building is changed.
    /// </summary>
    public interface IProcessBuildingNotifications
    {
        /// <summary>
        /// Processes the update.
        /// </summary>
        Task HandleBuildingNotifications(IEnumerable<object> packets);
    }
}
