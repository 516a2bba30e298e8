/*
 * Controls a building change processor: pause and resume it, set its delay in milliseconds, and
 * await its queue catching up.
 */
using System.Threading.Tasks;

namespace UI.Interfaces.Data {
    public interface IBuildingChangeManager {
        void PauseBuildingChangeProcessor();
        void ResumeBuildingChangeProcessor();
        void AdjustBuildingChangeProcessorDelay(int delayMs);
        Task WaitForBuildingChangeQueueToCatchUp();
    }
}
