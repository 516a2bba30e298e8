/*
 * Chooses one drawing graphic for a prompt and puts the drawing window into edit mode for it. On
 * begin, it first takes the window's edit item, then a single selected graphic, then the drawing's
 * only graphic. If one is found, the step completes without input. Otherwise the selection is
 * cleared and OnSelected handles the user's pick the same way.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Drawings;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Reporting.Wpf.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.PromptSteps
{
    public class SelectDrawingGraphicsStep : SelectionStep
    {
        /// <summary>
        /// Holds this step's result, which EnableEditModeForGraphics then reads.
        /// </summary>
        private readonly ToyHolder<DrawingGraphicalBase> _graphicsHolder;
        private readonly DrawingWindowViewModel _drawingWindowViewModel;

        public SelectDrawingGraphicsStep(ToyHolder<DrawingGraphicalBase> graphicsHolder, DrawingWindowViewModel drawingWindowViewModel) : base(() => Strings.SelectGraphicsView)
        {
            _graphicsHolder = graphicsHolder;
            _drawingWindowViewModel = drawingWindowViewModel;
        }


        /// <summary>
        /// The copy shares the same holder and window view model, so its result lands in the same
        /// holder.
        /// </summary>
        protected override IPromptStep OnMakeCopy()
        {
            return new SelectDrawingGraphicsStep(_graphicsHolder, _drawingWindowViewModel);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override async Task OnBegin()
        {
            DrawingGraphicalBase tmp = null;
            if (_drawingWindowViewModel.EditItem is DrawingGraphicalBaseToyViewModel editItem)
            {
                tmp = (DrawingGraphicalBase)editItem.Toy;
            }
            else if (_drawingWindowViewModel.SelectionManager.SelectedItems.Count == 1 && _drawingWindowViewModel.SelectionManager.SelectedItems.First() is DrawingGraphicalBaseToyViewModel selectItem)
            {
                tmp = (DrawingGraphicalBase)selectItem.Toy;
            }
            else
            {
                var dwGraphicBases = _drawingWindowViewModel.DrawingViewModel.Toy.GetSpecificChildToysAndDrillContainers<DrawingGraphicalBase>();
                if (dwGraphicBases.Count == 1)
                {
                    tmp = dwGraphicBases.First();
                }
            }

            // The edit item wins over the selection, and the drawing-wide search counts only if it
            // finds exactly one graphic; any other count leaves tmp null.
            if (tmp != null)
            {
                _graphicsHolder.Toy = tmp;
                RequiresInput = false;
                // Edit mode is turned on only after StepComplete has been awaited with
                // RequiresInput already false.
                await StepComplete(null);
                EnableEditModeForGraphics();
            }
            else
            {
                // With no single candidate, the selection is cleared so the user's choice starts
                // from nothing.
                _drawingWindowViewModel.SelectionManager.ClearSelection();
            }
        }

        public override bool IsSelectable(IToyViewModel candidate)
        {
            return candidate.GetToy() is DrawingGraphicalBase;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected graphic view model is kept, and First throws if the list
            // holds none.
            _graphicsHolder.Toy = selectedObjects.OfType<DrawingGraphicalBaseToyViewModel>().Select(dgb => (DrawingGraphicalBase)dgb.Toy).First();
            EnableEditModeForGraphics();

            return null;
        }

        private void EnableEditModeForGraphics()
        {
            // Gets the facade's view model for the held toy and casts it to the graphic view model
            // type that EnableEditMode is given.
            var drawingGraphicVm = (DrawingGraphicalBaseToyViewModel)Facade.WaitForToyToBeWrapped(_graphicsHolder.Toy);
            _drawingWindowViewModel.EnableEditMode(drawingGraphicVm,true);
        }
    }
}
