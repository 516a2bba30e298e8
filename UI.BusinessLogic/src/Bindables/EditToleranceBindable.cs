/*
 * Shows a clickable tolerance button for a set of EditToleranceHelper items, and the two
 * subclasses choose whether a length or an angle tolerance editor is used. The constructor builds
 * one editor view model up front for EditToleranceDoubleVm. The button instead builds a fresh
 * editor from the helpers each time it needs its label or is clicked. ProcessorRefresh announces
 * visibility changes and then refreshes the button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
    public abstract class EditToleranceBindable : RefreshableVmBase
    {
        protected readonly IFacade _facade;
        public Func<bool> VisibilityCheck { get; set; } = (() => true);
        protected abstract Func<List<EditToleranceHelper>, IEditToleranceDoubleViewModel> GetTolEditor { get; }

        private List<EditToleranceHelper> EditToleranceHelpers { get; }

        [Refreshable] public IEditToleranceDoubleViewModel EditToleranceDoubleVm { get; }

        private ButtonValue _editTolerance;

        /// <summary>
        /// GetTolEditor is an overridden property that the base constructor calls, so the subclass
        /// factory runs before the subclass constructor body.
        /// </summary>
        public EditToleranceBindable(IFacade facade, List<EditToleranceHelper> editToleranceHelpers)
        {
            // _facade must be assigned before GetTolEditor runs, because both subclass factories
            // pass _facade into the new editor.
            _facade = facade;
            EditToleranceHelpers = editToleranceHelpers;
            EditToleranceDoubleVm = GetTolEditor(EditToleranceHelpers);
        }

        /// <summary>
        /// Picks the button caption from the runtime type of the editor's HighTolerance. Angle
        /// values get the angle label, length values get the plain tolerance label, and any other
        /// type throws NotImplementedException.
        /// </summary>
        private string ToleranceName()
        {
            switch (EditToleranceDoubleVm.HighTolerance)
            {
                case AngleValue _:
                    return Strings.Angle_Tolerance;
                case LengthValue _:
                    return Strings.Tolerance;
                default:
                    throw new NotImplementedException();
            }
        }

        [Property(Group.None, true, 30, null, CompositeGroup.ComparisonSummary)]
        public ButtonValue EditTolerance
        {
            get
            {
                // The button is built once, on first read. The VisibilityCheck delegate in effect
                // at that moment is copied into the button. Later assignments to VisibilityCheck
                // change IsVisible but not the button, so set VisibilityCheck before EditTolerance
                // is first read.
                if (_editTolerance == null)
                {
                    // Reads the helpers back from the button's own Data delegate, so this only
                    // works once _editTolerance is assigned. OfType drops any entry in Data that
                    // is not an EditToleranceHelper.
                    Func<List<EditToleranceHelper>> getToleranceHelpersFromMulti = () => _editTolerance.Data().OfType<EditToleranceHelper>().ToList();
                    _editTolerance = new ButtonValue(this.ToleranceName, () =>
                    {
                        var toleranceHelpers = getToleranceHelpersFromMulti();
                        // The label comes from a new editor built over the current helpers, not
                        // from EditToleranceDoubleVm.
                        return GetTolEditor(toleranceHelpers).ToleranceLabel;
                    }, DisplayProperties.DisplayPropertyTooltip.None, HorizontalAlignment.Left)
                    {
                        OnUserClicked = () =>
                        {
                            // Shows the dialog of a fresh editor built over the helpers and
                            // returns null, so a click yields no command object.
                            GetTolEditor(getToleranceHelpersFromMulti()).GetEditToleranceDialog.ShowAndForget();
                            return null;
                        },
                        Data = () => new List<object>(EditToleranceDoubleVm.EditToleranceHelpers),
                        VisibilityCheck = VisibilityCheck
                    };
                }
                return _editTolerance;
            }
        }

        public bool IsVisible => VisibilityCheck();

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // IsVisible calls VisibilityCheck on every read, so listeners are told to re-read it
            // on each refresh.
            RaisePropertyChanged(nameof(IsVisible));
            EditTolerance.ProcessorRefresh();
        }
    }

    public class EditLinearToleranceBindable : EditToleranceBindable
    {
        /// <summary>
        /// Each call copies the given list into a new one, so the editor never holds the caller's
        /// list instance.
        /// </summary>
        protected override Func<List<EditToleranceHelper>, IEditToleranceDoubleViewModel> GetTolEditor
            => (items => new EditLengthToleranceDoubleViewModel(_facade, new List<EditToleranceHelper>(items)));

        public EditLinearToleranceBindable(IFacade facade, List<EditToleranceHelper> editToleranceHelpers) : 
            base(facade, editToleranceHelpers)
        {
        }
        /// <summary>
        /// This overload wraps the single helper in a list and delegates to the list constructor.
        /// </summary>
        public EditLinearToleranceBindable(IFacade facade, EditToleranceHelper editToleranceHelper) : 
            this(facade, editToleranceHelper.YieldList()) { }
    }


    public class EditAngularToleranceBindable : EditToleranceBindable
    {
        /// <summary>
        /// Works the same way as the linear variant, but creates an angle tolerance editor.
        /// </summary>
        protected override Func<List<EditToleranceHelper>, IEditToleranceDoubleViewModel> GetTolEditor
            => (items => new EditAngleToleranceDoubleViewModel(_facade, new List<EditToleranceHelper>(items)));

        public EditAngularToleranceBindable(IFacade facade, List<EditToleranceHelper> editToleranceHelpers) : 
            base(facade, editToleranceHelpers)
        {
        }
        public EditAngularToleranceBindable(IFacade facade, EditToleranceHelper editToleranceHelper) : 
            this(facade, editToleranceHelper.YieldList()) { }
    }
}
