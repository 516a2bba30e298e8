/*
 * Dialog view model that stores the current camera of a graphics pane as a named saved view. The
 * constructor picks a starting name that no saved view uses yet. The CustomViewName field edits
 * that name and rejects any name already in use. The OK command captures the pane's camera state
 * under the chosen name, adds it to the facade's saved views and closes the dialog.
 */
using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using Prism.Commands;
using System;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Localization;

namespace UI.Graphics3D.ViewModels
{
    public class AddNewCustomViewViewModel : ViewBoss
    {
        private TextValue _customViewName;
        private DelegateCommand _onOk;
        private readonly IGraphicsPane _graphicsPane;
        private string _viewName;

        public AddNewCustomViewViewModel(IFacade facade, IGraphicsPane graphicsPane, WindowParameters winParams) : base(winParams, facade: facade)
        {
            _graphicsPane = graphicsPane;
            _viewName = Strings.AddNewCustomViewViewModel_SetStartingName_Custom_View;
            // Loops until no saved view has the name, reapplying IncrementOrStartNumbering each
            // time, so the proposed default never collides with an existing view.
            while (IsNameInUse(_viewName))
                _viewName = _viewName.IncrementOrStartNumbering();
        }

        private bool IsNameInUse(string proposedName)
        {
            // Uses exact string equality through Contains, so names that differ only in letter
            // case count as different names.
            return Facade.SavedCameraViews.Select(cv => cv.Name).Contains(proposedName);
        }

        public TextValue CustomViewName => _customViewName ??
            (_customViewName = new TextValue(() => Facade, () => Strings.Name)
            {
                DataSource = () => _viewName,
                OnUserChanged = () => {
                    _viewName = _customViewName.BuildingValue;
                    // Re-evaluates whether OK is enabled after each edit, because its CanExecute
                    // depends on whether the edited name is valid.
                    _onOk.RaiseCanExecuteChangedOnUi();
                    return null;
                },
                ValidChange = (newName) => IsNameInUse(newName) ? string.Format(Strings.The_name___0___is_already_in_use_, newName) : null
            });

        public ICommand OnCancel
        {
            get { return new DelegateCommand(() => ForceClose()); }
        }

        public ICommand OnOk
        {
            get
            {
                // The command is cached in _onOk so that the name field's change handler raises
                // CanExecuteChanged on the same instance the view is bound to.
                return _onOk ?? (_onOk = new DelegateCommand(() =>
                {
                    SavedCameraView savedCameraView = new SavedCameraView(_viewName, _graphicsPane.GetCameraState());
                    Facade.SavedCameraViews.Add(savedCameraView);
                    ForceClose();
                }, () => !CustomViewName.DisplayValueIsInvalid));
            }
        }

        public override string Title => Strings.AddNewCustomViewViewModel_Title_New_Custom_View;
    }
}
