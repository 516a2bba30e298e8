/*
 * Undoable change of a drawing's page name, orientation, width and height, done with a single
 * swap. Do applies the four held values to the drawing's view model and then keeps the values that
 * were there before, and Undo simply runs Do again.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawingSizeAndOrientationCommand : CommandBase
    {
        private DrawingToy _drawingToy;
        private string _pageName;
        private PageOrientation _pageOrientation;
        private double _pageWidth;
        private double _pageHeight;

        public SetDrawingSizeAndOrientationCommand(DrawingToy drawingToy, string pageName, PageOrientation pageOrientation, double width, double height, IFacade facade) :
            base(facade)
        {
            _drawingToy = drawingToy;
            _pageName = pageName;
            _pageOrientation = pageOrientation;
            _pageWidth = width;
            _pageHeight = height;
        }

        public override async Task Do()
        {

            var vm = (DrawingToyViewModel) Facade.WaitForToyToBeWrapped(_drawingToy);
            var prevPageName = vm.PageName;
            var prevOrientation = vm.PageOrientation;
            var prevWidth = vm.PageWidth;
            var prevHeight = vm.PageHeight;

            // Example: the command holds A4 portrait while the page shows Letter landscape. Do
            // applies A4 portrait and now holds Letter landscape, so the following Undo restores
            // Letter landscape and holds A4 portrait again.
            vm.UpdatePageSizeAndOrientation(_pageName, _pageOrientation, _pageWidth, _pageHeight);
            _pageName = prevPageName;
            _pageOrientation = prevOrientation;
            _pageWidth = prevWidth;
            _pageHeight = prevHeight;
        }

        public override async Task Undo()
        {
            await Do();
        }

        public override string Description
        {
            get
            {
                return Strings.Update_Document_Settings;

            }
            set
            {

            }
        }
    }
}
