/*
 * Captures the main graphics view as an image and stores it as an image toy under a given toy, or
 * under the building root's toy by default, registering the new cubby for undo. Before capturing,
 * it awaits a dirt sweep, the building change queue and pending refreshes, in that order, so the
 * screenshot shows the current building state.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddScreenShotCommand : CommandWithToyResult<ImageToy>
    {
        public AddScreenShotCommand(IFacade facade) : base(facade)
        {
        }

        public override string Description
        {
            get { return Strings.Capture_Graphics_Image; }
            set { }
        }

        #region Members

        public Toy Toy { get; set; }
        public string Name { get; set; }
        #endregion Members

        #region Non-Virtual Methods

        public override async Task Do()
        {
            await Facade.DemandDirtSweep();
            await Facade.WaitForBuildingChangeQueueToCatchUp();
            await Facade.WaitForRefreshesToComplete();
            
            // Unit tests skip the capture, so the image toy is added with a null image.
            var screenShot = Globals.InUnitTest ? null : await Facade.MainGraphicsViewModel.TakeScreenshot();

            var imageToy = new ImageToy {TheImage = screenShot};
            // A null Name falls back to the localized screenshot name, and a null Toy falls back
            // to the root's toy.
            var name = Name ?? Strings.ScreenShot;
            var toy = this.Toy ?? Building.Root.GetToy();
            var newCubby = Building.AddToy(toy, name, imageToy);
            AddToUndo(newCubby);
            RequestDirtSweep();
        }

        #endregion Non-Virtual Methods
    }
}
