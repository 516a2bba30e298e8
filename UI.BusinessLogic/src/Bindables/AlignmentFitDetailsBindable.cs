/*
 * Defines the fit-details view models for alignments, alignment networks and vector best fits, all
 * built on a shared alignment base. The base decides which error set an alignment shows and takes
 * validity from ComputationValid. The subclasses either pick another error set or override the
 * wrapper factory that the generic FitDetailsBindable uses to turn each error item into a row.
 * Each wrapper factory passes along the tolerance check and the row-removal action from the base
 * class. Only the network subclass builds its own delete command.
 */
using System;
using System.Linq;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Shared base for alignment toys; it fixes how the error set and validity are read, while the
    /// error item type stays open to subclasses.
    /// </summary>
    public abstract class AlignmentFitDetailsBaseBindable<TAlignment, TErrorItem>
        : FitDetailsBindable<TAlignment, TErrorItem>
        where TAlignment : Alignment
        where TErrorItem : ErrorItem
    {
        public AlignmentFitDetailsBaseBindable(IFacade facade, TAlignment toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        { }
        public override bool IsToyValid => _toy.ComputationValid;
        /// <summary>
        /// A best-fit behavior keeps its own results, so these are shown in its place; any other
        /// behavior falls back to the alignment's last computed error set.
        /// </summary>
        public override ErrorSet ErrorSet => _toy.Behavior is AlignmentBestFit ? ((AlignmentBestFit)_toy.Behavior).BestFitResults : _toy.LastErrorSet;
    }

    public class AlignmentFitDetailsBindable : AlignmentFitDetailsBaseBindable<Alignment,ErrorItem>
    {
        public AlignmentFitDetailsBindable(IFacade facade, Alignment toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        { }
   }

    public class AlignmentNetworkNominalFitDetailsBindable : AlignmentFitDetailsBaseBindable<AlignmentNetwork,ErrorItem>
    {
        public AlignmentNetworkNominalFitDetailsBindable(IFacade facade, AlignmentNetwork toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        { }
        public override bool IsToyValid => _toy.ComputationValid;
        /// <summary>
        /// Shows the network's nominal error set, not the best-fit or last set chosen by the base.
        /// </summary>
        public override ErrorSet ErrorSet => _toy.NominalErrorSet;
    }

    public class ErrorSetVecBestFitBindable
        : AlignmentFitDetailsBaseBindable<Alignment, ErrorItemVecBestFit>
    {
        public ErrorSetVecBestFitBindable(IFacade facade, Alignment toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        {
        }

        /// <summary>
        /// Builds specialised wrappers for vector best-fit items, with the same tolerance, delete
        /// and remove callbacks as the default factory.
        /// </summary>
        protected override Func<ErrorItemVecBestFit, int, ErrorItemWrapper> CreateNewErrorItemWrapper =>
                              (ErrorItemVecBestFit errorItem, int i) =>
                              new ErrorItemVecBestFitWrapper(Facade,
                                    errorItem,
                                    i,
                                    IsOutsideTolerance,
                                    GetDeleteItem,
                                    RemoveItem()
                                    );
    }


    public class AlignmentNetworkErrorItemsWithItemsBindable
        : AlignmentFitDetailsBaseBindable<AlignmentNetwork, ErrorItemWithItems>
    {
        public AlignmentNetworkErrorItemsWithItemsBindable(IFacade facade, AlignmentNetwork toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
            : base(facade, toyWithErrorSet, maxToleranceSettings)
        { }

        /// <summary>
        /// Network rows carry the network toy as well as the item, and build a different delete
        /// command.
        /// </summary>
        protected override Func<ErrorItemWithItems, int, ErrorItemWrapper> CreateNewErrorItemWrapper => (ErrorItemWithItems errorItem, int i)
            => new ErrorItemWithItemsWrapper(Facade,
            _toy,
            errorItem,
            i,
            IsOutsideTolerance,
            wrapper => new DeleteCommand(Facade, GARSALIA.Data.Metrology.AlignmentNetwork.GetToysFromSourceEntity(wrapper.ErrorItem.SourceEntity).Select(t => t.GetFirstHolderOfMe()), DeletionMode.Default),
            RemoveItem()
            );
    }
}
