/*
 * Presents one cross-section analysis result for binding: cut name, point count, maximum error,
 * tolerance state, validity icons and the cut's reverse-view toggle. Display values are created
 * lazily and read the result item through DataSource lambdas, so a refresh shows current values.
 * The remove command deletes the plane input for the result's plane, then drops the result from
 * the analysis and refreshes the cut list. Two instances are equal when they refer to the same
 * section cut, and GetHashCode agrees with that.
 */
using System;
using System.Windows.Input;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Mapping;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class ResultItemBindable : RefreshableVmBase
    {
        CrossSectionAnalysisResultItem _resultItem;
        IFacade _facade;
        readonly Func<double, bool> _isOutsideTol;
        #region Constructors

        #region Constructor

        public ResultItemBindable(CrossSectionAnalysisResultItem resultItem, IFacade facade, Func<double, bool> isOutsideTol)
        {
            _resultItem = resultItem;
            _facade = facade;
            _isOutsideTol = isOutsideTol;
        }
        #endregion

        #endregion

        #region Bindable Properties

        [Refreshable]
        public TextValue CutName => _facade.WaitForToyToBeWrapped(_resultItem?.SectionCut)?.Name as TextValue;

        IntValue _cutPointCount;
        [Refreshable]
        public IntValue CutPointCount {
            get {
                if (_cutPointCount == null) {
                    _cutPointCount = new IntValue(() => _facade, () => Strings.Points, DisplayPropertyTooltip.None, true);
                    // Each lambda reads _resultItem again on every refresh, and the
                    // null-conditional gives null for a missing item.
                    _cutPointCount.DataSource = () => _resultItem?.PointCount;
                }
                return _cutPointCount;
            }
        }

        LengthValue _cutMaxError;
        [Refreshable]
        public LengthValue CutMaxError {
            get {
                if (_cutMaxError == null) {
                    _cutMaxError = new LengthValue(() => _facade, () => Strings.Max_Error, DisplayPropertyTooltip.None, true);
                    _cutMaxError.DataSource = () => _resultItem?.MaxError;
                }
                return _cutMaxError;
            }
        }

        BoolValue _isOutsideTolerance;
        [Refreshable]
        public BoolValue IsOutsideTolerance {
            get {
                if (_isOutsideTolerance == null) {
                    _isOutsideTolerance = new BoolValue(() => Strings.Outside_Tolerance, DisplayPropertyTooltip.None);
                    // False when there is no result item; otherwise the supplied tolerance test is
                    // applied to the cut's maximum error.
                    _isOutsideTolerance.DataSource = () => _resultItem != null && _isOutsideTol(_resultItem.MaxError);
                }
                return _isOutsideTolerance;
            }
        }

        public bool CutIsValid => _resultItem?.Valid ?? false;

        /// <summary>
        /// The icon resource to select.
        /// </summary>
        /// <value>
        /// The icon resource;
        /// </value>
        public string IconResource {
            get {
                return "CrossSectionIcon";
            }
        }

        public string AdornmentIconResource {
            get {
                // The exclamation icon appears only when Valid is false; a missing item gives
                // null, not false, and so shows the blank template.
                return _resultItem?.Valid == false ? "ExclamationIcon" : "BlankControlTemplate";
            }
        }

        public PlaneToy ResultPlane => _resultItem.SectionPlane;
        public CrossSectionCutToy SectionCut => _resultItem?.SectionCut;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false,
            Order = 3,
            Intersectable = true,
            PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue ReverseViewFromCut
        {
            get {
                // Passes on the cut view model's own toggle, so a change here acts on the cut;
                // null at any missing link.
                return _resultItem?.SectionCut?.GetViewModel<CrossSectionCutToyViewModel>()?.ReverseViewDisplay;
            }
        }

        public ICommand RemovePlaneForCut {
            get {
                return new AsyncDelegateCommand(async _ => {
                    var analysis = _resultItem.SectionCut.GetParentCrossSectionAnalysis();
                    // A cut with no parent analysis has nothing to remove from, so the command
                    // does nothing.
                    if (analysis is null) return; 

                    var plane = _resultItem.SectionPlane;
                    var cmd = new DeleteCommand(_facade,
                        analysis.GetPlaneInputCubbyForPlaneToy(plane).Yield(),
                        DeletionMode.Default);
                    // The plane input is deleted and awaited first; the result is dropped from the
                    // analysis only after the delete has run.
                    await cmd.Run();

                    // The cast throws if the view model is of another type; a null view model
                    // skips the refresh of the cut list.
                    analysis.Results.Remove(_resultItem);
                   ((CrossSectionAnalysisToyViewModel)_facade.ViewModelForToy(analysis))?.AnalysisSettings.CutToys.ProcessorRefresh();
                });
            }
        }
        #endregion

        #region Overrides

        public override void ProcessorRefresh()
        {
            // These two properties are plain getters with no Refreshable attribute, so they are
            // notified here before the base refresh.
            RaisePropertyChanged(nameof(AdornmentIconResource));
            RaisePropertyChanged(nameof(CutIsValid));
            base.ProcessorRefresh();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ResultItemBindable;
            if (other == null) return false;
            // Compares section cuts with ==, so two items whose cuts are both null are equal.
            return other.SectionCut == SectionCut;
        }

        public override int GetHashCode()
        {
            // Zero when the cut is null, matching Equals, which treats two null cuts as equal.
            return SectionCut?.GetHashCode() ?? 0;
        }

        #endregion
    }
}
