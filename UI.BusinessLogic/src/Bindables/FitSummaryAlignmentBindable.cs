/*
 * Extends the fit summary for alignments with a fit-details view, an alignment settings view and
 * an editor for the maximum linear tolerance. Results and the tolerance check go to the base
 * summary, while the facade and alignment are kept here only to build the tolerance editor on
 * first use.
 */
using System;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Components;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using GARSALIA.Fitting;
using UI.BusinessLogic.DisplayProperties;
using GARSALIA.Data.Framework;

namespace UI.BusinessLogic.Bindables
{
    public class FitSummaryAlignmentBindable : FitSummaryBindable
    {
        EditLinearToleranceBindable _editTolerance;
        readonly IFacade _facade;
        readonly Alignment _alignment;

        public IFitDetailsBindable FitDetails { get; }

        [Refreshable]
        public AlignmentSettingsBaseBindable Settings { get; }

        public FitSummaryAlignmentBindable(IFacade facade, Alignment alignment, IFitDetailsBindable fitDetails, AlignmentSettingsBaseBindable settings, Func<FitResults> getResults, Func<double, bool> isOutsideTolerance)
            : base(facade, getResults, isOutsideTolerance)
        {
            _facade = facade;
            _alignment = alignment;
            FitDetails = fitDetails;
            Settings = settings;
        }

        /// <summary>
        /// Built once on first read from the alignment's tolerance view model, then cached in
        /// _editTolerance, so later reads return the same editor.
        /// </summary>
        [Refreshable]
        public EditLinearToleranceBindable EditMaxTolerance => _editTolerance ?? (_editTolerance = new EditLinearToleranceBindable(_facade, EditToleranceHelper.GetLinearToleranceHelper(_alignment.GetViewModel<IHaveLinearToleranceValue>(_facade))));
    }
}
