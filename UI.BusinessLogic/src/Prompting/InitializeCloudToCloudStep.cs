/*
 * Starts a cloud-to-cloud alignment. It builds the view model from two cloud bundles, opens a
 * dedicated pane for it, and hands control to the marker-picking step. Undo closes that pane.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.PopupViews;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Prompting
{
    public class InitializeCloudToCloudStep : PromptStepBase
    {
        /// <summary>
        /// The holders are kept so that OnMakeCopy can rebuild the step. The view model itself is
        /// not copied.
        /// </summary>
        private ToyHolder<CloudBundle> _cloud1Holder, _cloud2Holder;
        private ICloudToCloudViewModel _cloudToCloudViewModel;

        public InitializeCloudToCloudStep(ToyHolder<CloudBundle> cloud1, ToyHolder<CloudBundle> cloud2)
        {
            _cloud1Holder = cloud1;
            _cloud2Holder = cloud2;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new InitializeCloudToCloudStep(_cloud1Holder, _cloud2Holder);
        }

        protected override async Task OnBegin()
        {
            // A view model is resolved from the injector on every begin, so a copy starts with its
            // own instance.
            _cloudToCloudViewModel = Injector.GetInstance<ICloudToCloudViewModel>();
            _cloudToCloudViewModel.Initialize(_cloud1Holder.Toy, _cloud2Holder.Toy);
            Injector.GetInstance<IWorkspaceManager>().AddPane(PaneType.CloudToCloud, _cloudToCloudViewModel);
            // The first marker step shares this view model. It repeats itself until the alignment
            // is finalized.
            await StepComplete(new AddCloudToCloudMarkerStep(_cloudToCloudViewModel) { IsCopy = true }.Yield());
        }

        protected override void OnUndo()
        {
            // Closes the pane opened by OnBegin. The view model field is assigned only there.
            Injector.GetInstance<IWorkspaceManager>().CloseTransientPane(_cloudToCloudViewModel);
        }
    }
}
