/*
 * Wraps an alignment toy for the UI, exposing its computation validity, its behavior as an
 * alignment relationship, and lazily built editors for its distance and angular tolerances.
 */
using System;

using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;

using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Localization;
using UI.BusinessLogic.Mapping;
using System.ComponentModel.DataAnnotations;

namespace UI.BusinessLogic.Bindables
{
    [Serializable]
    public class RelationshipAlignmentSettingsBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly Alignment _toy;

        /// <summary>
        /// Reads the toy's ComputationValid on each access, so it is never stale.
        /// </summary>
        public bool IsValid => _toy.ComputationValid;

        public RelationshipAlignmentSettingsBindable(IFacade facade, Alignment toy)
        {
            _facade = facade;
            _toy = toy;
        }

        #region EditDistanceTolerance
        private EditLinearToleranceBindable _editDistanceTolerance;

        /// <summary>
        /// Built on first read from the toy's view model seen as IHaveLinearToleranceValue, then
        /// cached.
        /// </summary>
        [Property(Group.Tolerances, false, Composite = CompositeGroup.RelationshipTolerance)]
        public EditLinearToleranceBindable EditDistanceTolerance => _editDistanceTolerance ?? (_editDistanceTolerance = new EditLinearToleranceBindable(_facade, EditToleranceHelper.GetLinearToleranceHelper(_toy.GetViewModel<IHaveLinearToleranceValue>())));
        #endregion

        #region EditAngleTolerance
        private EditAngularToleranceBindable _editAngleTolerance;
        /// <summary>
        /// The getter and setter lambdas cast the toy's Behavior to AlignmentRelationship and read
        /// or Set the AngularTolerance in its TypedSettings. The direct cast throws if the behavior
        /// is of any other type.
        /// </summary>
        [Property(Group.Tolerances, false, Composite = CompositeGroup.RelationshipTolerance)]
        public EditAngularToleranceBindable EditAngleTolerance
            => _editAngleTolerance ?? (_editAngleTolerance =
                                           new EditAngularToleranceBindable(_facade,
                                                                            EditToleranceHelper.GetToleranceHelperForToyType<Alignment>(_toy,
                                                                                                                                        toy => ((AlignmentRelationship)toy.Behavior).TypedSettings.AngularTolerance,
                                                                                                                                        (toy, newTol) => { ((AlignmentRelationship)toy.Behavior).TypedSettings.AngularTolerance.Set(newTol); })));
        #endregion


        /// <summary>
        /// Uses the same direct cast and is recomputed on every read, so it reflects the toy's
        /// current behavior.
        /// </summary>
        public AlignmentRelationship Behavior => (AlignmentRelationship)_toy.Behavior;
    }
}
