using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.Interfaces.PopupViews
{
    /// <summary>
    /// The two-pane cloud-to-cloud alignment view (UI.Graphics3D.ViewModels.CloudToCloudViewModel): the
    /// user picks matching points in the fixed and the moving cloud in turn.
    /// </summary>
    public interface ICloudToCloudViewModel : IGarsaliaViewModel
    {
        List<ICloudSelection> Cloud1SelectedPoints { get; set; }
        List<ICloudSelection> Cloud2SelectedPoints { get; set; }
        bool FirstPaneActive { get; set; }
        CloudBundle CloudBundle1 { get; set; }
        CloudBundle CloudBundle2 { get; set; }
        void Initialize(CloudBundle cloud1, CloudBundle cloud2);
        void AddSelectedCloudPoint(ICloudSelection selection);
        void RemoveLastSelectedCloudPoint();
        Task FinalizeAlignment();
    }
}
