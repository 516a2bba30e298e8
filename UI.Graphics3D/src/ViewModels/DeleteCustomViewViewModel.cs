/*
 * Dialog model for deleting one saved camera view: the user picks an entry from the facade's saved
 * views, and the Delete button removes it and closes the window. SelectedOption is the shared
 * state; the Delete button reads it to decide whether it is enabled and which view to remove, and
 * Cancel just closes.
 */
using GARSALIA.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic.DataContexts.FitColour;
using UI.BusinessLogic.DataContexts.FormView;
using UI.BusinessLogic.DisplayFormatting;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;
using Prism.Commands;
using UI.Interfaces.Misc;

namespace UI.Graphics3D.ViewModels
{
    public class DeleteCustomViewViewModel : ViewBoss
    {
        private ISavedCameraView _selectedOption = null;
        private ButtonValue _onDelete = null;

        public DeleteCustomViewViewModel(IFacade facade, WindowParameters winParams) 
            : base(winParams, facade: facade)
        {
            // With no saved views this yields null, so the Delete button's EnabledCheck reports it
            // disabled.
            SelectedOption = facade.SavedCameraViews.FirstOrDefault();
        }

        public override string Title => Strings.DeleteCustomCameraViewDialogTitle;

        public ISavedCameraView SelectedOption
        {
            get => _selectedOption;
            // Every assignment, including null, calls ProcessorRefresh after the field is stored.
            set { _selectedOption = value; ProcessorRefresh(); }
        }

        public ICommand OnCancel => new DelegateCommand(ForceClose);

        [Refreshable]
        public ButtonValue OnDelete
        {
            get
            {
                // The button is built on first access and cached, so later reads return the same
                // instance.
                if (_onDelete == null)
                    _onDelete = new ButtonValue(() => Strings.Delete, () => Strings.Delete)
                    {
                        OnUserClicked = () =>
                        {
                            // The selection is captured before clearing it, because removal needs
                            // the view after SelectedOption is null.
                            var x = SelectedOption;
                            SelectedOption = null;
                            Facade.SavedCameraViews.Remove(x);
                            ForceClose();

                            return null;
                        },
                        EnabledCheck = () => SelectedOption != null
                    };

                return _onDelete;
            }
        }
    }
}
