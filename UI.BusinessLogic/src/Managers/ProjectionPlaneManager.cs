/*
 * Lets the UI change the projection mode and plane for whichever measurement manager is current.
 * DataContext starts as the facade's MeasurementManager. On each BecomeHudModel event it switches
 * to that HUD model's MeasurementController, or back to the facade's manager when there is none.
 * Choosing Plane mode or clicking the plane starts a prompt workflow with
 * SelectProjectionPlaneSettingsStep. Any other new mode runs SetProjectionModeSettingsCommand and
 * keeps the current plane.
 */
using JetBrains.Annotations;
using GARSALIA.Data.Framework;
using Prism.Events;
using System;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Managers
{
    public class ProjectionPlaneManager : RefreshableVmBase, IProjectionPlaneSelector, IRefreshable, IDisposable
    {
        private readonly IFacade _facade;
        private readonly IDisposable _becomeHudModelEventToken;
        private IMeasurementManager _dataContext;

        /// <summary>
        /// A new command is built on every read; a null mode parameter is ignored.
        /// </summary>
        public ICommand SetMode
        {
            get
            {
                return new Prism.Commands.DelegateCommand<ProjectionMode?>((mode) =>
                {
                    if (mode.HasValue)
                        OnUserChangedCurrentSelection(mode.Value);
                });
            }
        }

        public ICommand OnProjectionPlaneClicked
        {
            get
            {
                return new Prism.Commands.DelegateCommand(() =>
                {
                    _facade.PromptingManager.BeginPrompt(GetSetProjectionSettingsWorkflow());
                });
            }
        }

        public ProjectionPlaneManager([NotNull] IFacade facade)
        {
            _facade = facade;
            DataContext = _facade.MeasurementManager;
            // The event subscription token is kept so that OnDispose can release it.
            _becomeHudModelEventToken = _facade.EventAggregator.GetEvent<BecomeHudModel>().Subscribe(newHudModel =>
            {
                var measM = newHudModel?.MeasurementController;
                DataContext = measM ?? _facade.MeasurementManager;
            });
        }

        protected override void OnDispose()
        {
            _becomeHudModelEventToken.Dispose();

            base.OnDispose();
        }

        private PromptWorkflow GetSetProjectionSettingsWorkflow()
        {
            return new PromptWorkflow(_facade, new IPromptStep[]
            {
                        new SelectProjectionPlaneSettingsStep(DataContext)
            }, () => Strings.Set_Projection_Plane);
        }


        /// <summary>
        /// Picking the mode that is already selected does nothing. Plane mode does not change the
        /// mode here; it starts the workflow, whose step is given the current DataContext.
        /// </summary>
        private async void OnUserChangedCurrentSelection(ProjectionMode mode)
        {
            if (DataContext.ProjectionSettings.SelectedProjectionMode == mode)
                return;
            if (mode == ProjectionMode.Plane)
            {
                var workflow = GetSetProjectionSettingsWorkflow();
                _facade.PromptingManager.BeginPrompt(workflow);
            }
            else
            {
                // Passes the current plane and the DataContext's own settings object, so the
                // command works on the manager that is current at this moment.
                var setAction = new SetProjectionModeSettingsCommand(_facade, mode,
                    DataContext.ProjectionSettings.ProjectionPlane, DataContext.ProjectionSettings);
                await setAction.Run();
            }
        }

        public IMeasurementManager DataContext
        {
            get => _dataContext;
            private set
            {
                if (value == _dataContext) return;
                _dataContext = value;
                RaisePropertyChanged(nameof(DataContext));
            }
        }
    }
}
