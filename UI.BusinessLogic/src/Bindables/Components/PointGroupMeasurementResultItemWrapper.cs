/*
 * Wraps the measurement result of one nominal point so it can be bound in a list. The result is
 * fetched lazily through the getResult delegate and cached until ProcessorRefresh clears it.
 * DeltaBindable, the remove command and IsEnabled all read through Item, so after a refresh they
 * follow the newly fetched result. Equality and hashing use only DesiredNominal.
 */
using System;
using System.Linq;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Windows.Input;
namespace UI.BusinessLogic.Bindables.Components
{
    public class PointGroupMeasurementResultItemWrapper : RefreshableVmBase
    {
        public PointToy DesiredNominal { get; }
        protected readonly IFacade _facade;

        public PointGroupMeasurementResultItemWrapper (IFacade facade, PointToy desiredNominal, Func<PointToy, PointGroupMeasurementResultItem> getResult, Func<double, bool> isOutsideTolerance, Action<PointGroupMeasurementResultItem> removeAction)
        {
            _facade = facade;
            DesiredNominal = desiredNominal;
            _getResult = getResult;
            _isOutsideTolerance = isOutsideTolerance;
            _removeAction = removeAction;
        }

        private PointGroupMeasurementResultItem _item;
        /// <summary>
        /// A null result is not cached, so getResult runs again on every read until it returns a
        /// result.
        /// </summary>
        public PointGroupMeasurementResultItem Item => _item ?? (_item = _getResult(DesiredNominal));

        private DeltaFreeVectorBindable _deltaDisplay;
        /// <summary>
        /// Created once, but its delta delegate reads Item on each call, so after a refresh it
        /// reaches the new result rather than the old one.
        /// </summary>
        [Refreshable]
        public DeltaFreeVectorBindable DeltaBindable =>
            _deltaDisplay ?? (_deltaDisplay = new DeltaFreeVectorBindable(_facade,
                () => Item?.Delta,
                _isOutsideTolerance,
                () => true));

        private Action<PointGroupMeasurementResultItem> _removeAction;
        private readonly Func<PointToy, PointGroupMeasurementResultItem> _getResult;
        private readonly Func<double, bool> _isOutsideTolerance;

        /// <summary>
        /// A new command is built on every read; Item is read when the command runs, and nothing
        /// happens if no remove action was given.
        /// </summary>
        public ICommand OnRemove => new DelegateCommand(() => _removeAction?.Invoke(Item));

        /// <summary>
        /// False when there is no result, or when its delete list is null or empty.
        /// </summary>
        public bool IsEnabled => Item?.EntitiesToDelete?.Any() ?? false;

        public override void ProcessorRefresh()
        {
            // The cache is cleared before the notifications, so anything reading Item in response
            // triggers a fresh lookup.
            _item = null;
            base.ProcessorRefresh();
            RaisePropertyChanged("IsEnabled");
            RaisePropertyChanged("Item");
        }
        public override bool Equals(object obj)
        {
            var other = obj as PointGroupMeasurementResultItemWrapper;
            if (other == null) return false;
            // Only the nominal is compared, which keeps Equals consistent with GetHashCode.
            if (DesiredNominal != other.DesiredNominal)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return DesiredNominal.GetHashCode();
        }
    }
}
