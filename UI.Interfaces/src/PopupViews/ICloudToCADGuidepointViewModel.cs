using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Graphics;

namespace UI.Interfaces.PopupViews
{
    /// <summary>
    /// The guide-point view of a cloud-to-CAD alignment (UI.Graphics3D.ViewModels.CloudToCADGuidepointViewModel):
    /// reference points picked on the CAD and matching points picked in the clouds.
    /// </summary>
    public interface ICloudToCADGuidepointViewModel : IGarsaliaViewModel
    {
        Alignment Alignment { get; set; }
        void Initialize(CADToy cad, List<CloudToy> clouds, Alignment alignment);
        Task AddSelectedCloudPoint(ICloudSelection selection);
        void RemoveLastSelectedCloudPoint();
        void AddSelectedCADPoint(ICadComponentSelection cadSelection);
        void RemoveLastSelectedCADPoint();
        LocationOnCADMarker UpdateCADHoverMarker(ICadComponentSelection cadSelection);
    }
}
