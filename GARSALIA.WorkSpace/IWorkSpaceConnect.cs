using System.Threading.Tasks;
using GARSALIA.Data.Metrology;

namespace GARSALIA.WorkSpace
{
    /// <summary>
    /// Link of the program to an outside workspace (the FennoVan robot cell), resolved from the
    /// container by the commands. Connect joins it; while it is not Connected the push and add
    /// calls do nothing.
    /// </summary>
    public interface IWorkSpaceConnect
    {
        bool Connected { get; }

        /// <summary>True when the workspace answered and may be used.</summary>
        Task<bool> Connect();

        void Shutdown();

        /// <summary>BeginPush and EndPush bracket a push of the active project's content.</summary>
        void BeginPush();

        void EndPush();

        void AddProject(string projectName);

        void AddCad(CADToy cadToy);

        void AddFeature(GeometryConstruction geom);

        void AddFennoVanInstrument();

        void ConstructionToleranceChanged(GeometryConstruction geom);

        /// <summary>Measured points that arrived from the workspace and wait to become a cloud.</summary>
        ScanBuffer GetFennoVanScanBuffer();

        /// <summary>Asks the workspace to show its own window.</summary>
        void RequestWorkSpaceView();
    }
}
