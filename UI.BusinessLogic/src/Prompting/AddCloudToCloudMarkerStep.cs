/*
 * Collects matching point pairs on two clouds for a cloud-to-cloud alignment. Each pick goes to
 * whichever cloud pane is active, and the step then repeats itself. Pressing Enter with nothing
 * selected either finishes the alignment or shows an error and re-prompts. Each instance can undo
 * only the point that it added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Prompting;
using UI.Interfaces.Dialogs;
using UI.Interfaces.PopupViews;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
	public partial class AddCloudToCloudMarkerStep : SelectionStep
	{
	    private readonly ICloudToCloudViewModel _viewModel;
	    private bool _pointHasBeenSelected;

	    /// <summary>Prompts for a point on the cloud of the active pane (fixed or moving).</summary>
	    public AddCloudToCloudMarkerStep(ICloudToCloudViewModel viewModel)
	        : base(() => viewModel.FirstPaneActive ? Strings.PickFixedCloudAlignmentPointNPrompt : Strings.PickMovingCloudAlignmentPointNPrompt)
	    {
	        _viewModel = viewModel;
	    }

	    protected override IPromptStep OnMakeCopy()
	    {
	        return new AddCloudToCloudMarkerStep(_viewModel);
	    }

	    public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CloudComponent;

	    protected override bool IsSelectable(CloudSelection cloudSelection)
	    {
	        // A point counts only if its cloud bundle is the one for the active pane: CloudBundle1
	        // when FirstPaneActive is true, otherwise CloudBundle2.
	        return cloudSelection.CloudToy.GetCloudBundleThatContainsMe() == (_viewModel.FirstPaneActive ? _viewModel.CloudBundle1 : _viewModel.CloudBundle2);
	    }

	    protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
	    {
	        // Only selectedObjects[0] is used. The flag is set after the view model has accepted
	        // the point.
	        _viewModel.AddSelectedCloudPoint((CloudSelection) selectedObjects[0]);
	        _pointHasBeenSelected = true;
	        // The step repeats, so the user keeps picking until Enter is pressed with no
	        // selection.
	        return new AddCloudToCloudMarkerStep(_viewModel) { IsCopy = true }.Yield();
	    }

        /// <summary>
        /// Enter ends the picking only when both lists have equal counts of at least three. For
        /// example, 4 fixed and 3 moving points report unbalanced pairs, 2 and 2 report too few
        /// pairs, and 3 and 3 finalize the alignment.
        /// </summary>
        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            string messageBoxMessage;
            string messageBoxHeader;

            if (_viewModel.Cloud1SelectedPoints.Count != _viewModel.Cloud2SelectedPoints.Count)
            {
                messageBoxMessage = Strings.PairsMustBeBalancedText;
                messageBoxHeader = Strings.Missing_Alignment_Point;
            }
            else if (_viewModel.Cloud1SelectedPoints.Count < 3)
            {
                messageBoxMessage = Strings.AtLeastThreePairsMustBeSelectedText;
                messageBoxHeader = Strings.InsufficientPointPairsText;
            }
            else
            {
                await _viewModel.FinalizeAlignment().ConfigureAwait(false);
                // A null result ends the prompt chain after finalizing.
                return null;
            }

            Injector.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(new GarsaliaMessageBox
            {
                Title = Strings.CloudToCloudAlignmentErrorText,
                Header = messageBoxHeader,
                Message = messageBoxMessage,
                IconResource = "ExclamationIcon",
                RightButton = DialogButton.Ok,
                DefaultButton = DialogButton.Ok,
                RightButtonShortcut = 'k'
            });

            // After the error box, a fresh copy of this step is returned so the user can add the
            // missing points.
            return MakeCopy().Yield();
        }

        protected override void OnUndo()
        {
            if (_pointHasBeenSelected)
            {
                _viewModel.RemoveLastSelectedCloudPoint();
                _pointHasBeenSelected = false;
            }
        }
	}
}
