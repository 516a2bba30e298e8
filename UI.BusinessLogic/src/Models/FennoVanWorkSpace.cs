/*
 * Forwards workspace operations to an IWorkSpaceConnect resolved from the IoC container on every
 * access. Each call is null-conditional, so nothing is sent when the container returns no
 * connector. PushAll sends data in a fixed order: BeginPush, a project under a fixed name, every
 * CAD toy, then every geometry construction found under the building root, and EndPush last.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.WorkSpace;
using UI.Injection;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Models
{
    public class FennoVanWorkSpace
    {
        private readonly IFacade _facade;

        public static IWorkSpaceConnect FennoVanAppConnector { get { return IoC.Current.Container.GetInstance<IWorkSpaceConnect>();} }

        public FennoVanWorkSpace(IFacade facade)
        {
            _facade = facade;
        }

        /// <summary>
        /// False when no connector is resolved.
        /// </summary>
        public static bool IsConnected => FennoVanAppConnector?.Connected ?? false;

        public ScanBuffer GetFennoVanScanBuffer()
        {
            return FennoVanAppConnector?.GetFennoVanScanBuffer();
        }

        public void RequestWorkSpaceView()
        {
            FennoVanAppConnector?.RequestWorkSpaceView();
        }

        public void AddFennoVanInstrument()
        {
            FennoVanAppConnector?.AddFennoVanInstrument();
        }

        public void ConstructionToleranceChanged(GeometryConstruction geom)
        {
            FennoVanAppConnector?.ConstructionToleranceChanged(geom);
        }

        public void PushAll()
        {
            FennoVanAppConnector?.BeginPush();
            var projectName = "Inspire Test Project";
            FennoVanAppConnector?.AddProject(projectName);

            var cads = _facade.Building.Root.Data.GetSpecificChildToysAndDrillContainers<CADToy>();
            foreach (var cad in cads)
            {
                FennoVanAppConnector?.AddCad(cad);
            }

            var feats = _facade.Building.Root.Data.GetSpecificChildToysAndDrillContainers<GeometryConstruction>();
            foreach (var feat in feats)
            {
                FennoVanAppConnector?.AddFeature(feat);
            }
            FennoVanAppConnector?.EndPush();
        }
    }
}
