/*
 * Presents an alignment's fit results as a linear summary, an angular summary and a validity flag.
 * The results and the tolerance checks arrive as delegates and are passed unchanged to lazily
 * built child bindables, so those children can read the lists when they need them rather than
 * copying them here. On a processor refresh, the validity flag is re-announced.
 */
using System;
using System.Collections.Generic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;
using GARSALIA.Fitting;
using GARSALIA.Logging;
using GARSALIA.Licensing;

namespace UI.BusinessLogic.Bindables
{
    [Serializable]
    public class LinearAngularFitResultsBindable : RefreshableVmBase
    {
        /// <summary>
        /// Suppliers of the result lists and predicates that test a value against the linear or
        /// angular tolerance. They are stored as given and passed to the children.
        /// </summary>
        private readonly Func<List<FitResults>> _linearResults;
        private readonly Func<List<FitResults>> _angularResults;
        private readonly Func<double, bool> _isOutsideLinearTolerance;
        private readonly Func<double, bool> _isOutsideAngularTolerance;

        /// <summary>
        /// Built on first access by the matching summary property and reused afterwards.
        /// </summary>
        private FitSummaryBindable _overallLinear;
        private AngularFitResultsBindable _overallAngular;
        private readonly IFacade _facade;
        private readonly Alignment _alignment;

        /// <summary>
        /// Null when there is no alignment or when its behavior is not an AlignmentRelationship.
        /// </summary>
        public AlignmentRelationship Behavior => _alignment?.Behavior as AlignmentRelationship;

        public LinearAngularFitResultsBindable(IFacade facade, Alignment alignment, Func<List<FitResults>> linearResults, Func<List<FitResults>> angularResults, Func<double, bool> isOutsideLinearTolerance, Func<double, bool> isOutsideAngularTolerance)
        {
            _facade = facade;
            _alignment = alignment;
            _angularResults = angularResults;
            _isOutsideLinearTolerance = isOutsideLinearTolerance;
            _isOutsideAngularTolerance = isOutsideAngularTolerance;
            _linearResults = linearResults;
        }

        /// <summary>
        /// The overall linear fit results for computed / measured values against tolerance
        /// </summary>
        [Property(Group.Summary, false, Composite = CompositeGroup.RelationshipSummary)]
        public FitSummaryBindable OverallLinearResults
        {
            get
            {
                // Only the linear delegates go to this child; the angular ones go to the angular
                // child.
                return _overallLinear ?? (_overallLinear = new FitSummaryBindable(_facade, _linearResults, _isOutsideLinearTolerance));
            }
        }

        /// <summary>
        /// The overall angular fit results for computed / measured values against tolerance
        /// </summary>
        [Property(Group.Summary, false, Composite = CompositeGroup.RelationshipSummary)]
        public AngularFitResultsBindable OverallAngularResults
        {
            get
            {
                return _overallAngular ?? (_overallAngular = new AngularFitResultsBindable(_facade, _angularResults, _isOutsideAngularTolerance));
            }
        }

        [Property(Group.Summary, false, Composite = CompositeGroup.RelationshipSummary)]
        public bool IsAlignmentValid => _alignment.ComputationValid;


        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // Since IsAlignmentValid has no setter to raise a change, the refresh announces it so
            // bindings re-read ComputationValid.
            RaisePropertyChanged(nameof(IsAlignmentValid));
        }


    }
}
