using System.Threading.Tasks;

using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data
{
    /// <summary>
    /// This class will manage changing the WorkingFrame of a Facade.
    /// </summary>
    public interface IWorkingFrameManager
    {
        /// <summary>
        /// Change the WorkingFrame within the confines of the RestrictedFacade interface.
        /// </summary>
        /// <param name="toy">The new WorkingFrame</param>
        /// <returns>The Task of this change.</returns>
        Task SetWorkingFrame(FrameToy toy);

        /// <summary>
        /// Fires when the WorkingFrame in this instance changes, and can only be initiated 
        /// by calls to SetWorkingFrame in this instance.
        /// </summary>
        AsyncEventManager<WorkingFrameEvents> Notifier { get; }
    }

    /// <summary>
    /// Events of the WorkingFrameManager
    /// </summary>
    public enum WorkingFrameEvents
    {
        /// <summary>
        /// Fires when the manager is disposing.
        /// </summary>
        Disposing,

        /// <summary>
        /// Fires when the WorkingFrameManager instance has finished changing the 
        /// working frame.
        /// </summary>
        Changed,

        /// <summary>
        /// Fires when the working frame has finished computing its toy.
        /// </summary>
        Computed,
        Initialized
    }
}
