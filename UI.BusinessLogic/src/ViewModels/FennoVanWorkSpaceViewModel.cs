/*
 * The public methods pass straight through to the workspace model given at construction, including
 * handing back the model's scan buffer, so any behaviour lives in that model.
 */
using Prism.Commands;
using System;
using System.Windows.Input;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels
{
    /// <summary>
    /// Thin view model forwarding workspace actions to the FennoVan model.
    /// </summary>
    public class FennoVanWorkSpaceViewModel : GarsaliaLightVmBase, IFennoVanWorkSpaceViewModel, IDisposable
    {
        private readonly FennoVanWorkSpace model;

        public FennoVanWorkSpaceViewModel(FennoVanWorkSpace workspaceModel)
        {
            model = workspaceModel;
        }

        public void WorkSpaceButtonPress()
        {
            model.RequestWorkSpaceView();
        }

        public void PushAll()
        {
            model.PushAll();
        }

        public void AddFennoVanInstrument()
        {
            model.AddFennoVanInstrument();
        }

        public ScanBuffer GetFennoVanScanBuffer()
        {
            return model.GetFennoVanScanBuffer();
        }

        /// <summary>
        /// Every read returns a new command, which calls WorkSpaceButtonPress and so asks the model
        /// for the workspace view.
        /// </summary>
        public ICommand FennoVanWorkSpaceButtonPressCommand => new DelegateCommand(async () => WorkSpaceButtonPress());
    }
}
