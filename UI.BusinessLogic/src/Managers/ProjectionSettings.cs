/*
 * Observable holder for the projection mode and plane, starting in Off mode. ProjectionPlaneVm is
 * derived from the plane, and its change notice is raised when the plane changes. For a non-null
 * plane the notice is raised through the facade's OnToyWrapped callback instead, because the view
 * model may not exist yet.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.Managers
{
    public class ProjectionSettings : RefreshableVmBase, IProjectionSettings
    {
        private ProjectionMode _selectedProjectionMode;
        private PlaneToy _projectionPlane;

        public ProjectionSettings()
        {
            SelectedProjectionMode = ProjectionMode.Off;
        }

        public ProjectionMode SelectedProjectionMode
        {
            get { return _selectedProjectionMode; }
            set
            {
                // Unlike ProjectionPlane, this raises PropertyChanged even when the value is
                // unchanged.
                _selectedProjectionMode = value;
                RaisePropertyChanged("SelectedProjectionMode");
            }
        }

        public PlaneToy ProjectionPlane
        {
            get { return _projectionPlane; }
            set
            {
                if (value == _projectionPlane) return;
                _projectionPlane = value;
                RaisePropertyChanged("ProjectionPlane");
                if (value != null)
                {
                    // When the plane has no facade, no ProjectionPlaneVm notice is raised for it.
                    var facade = value.GetFacade();
                    facade?.OnToyWrapped(value, vm =>
                    {
                        RaisePropertyChanged("ProjectionPlaneVm");
                    });
                }
                else RaisePropertyChanged("ProjectionPlaneVm");
            }
        }

        /// <summary>
        /// Null when no plane is set.
        /// </summary>
        public IToyViewModel ProjectionPlaneVm => ProjectionPlane?.GetViewModel();
    }
}
