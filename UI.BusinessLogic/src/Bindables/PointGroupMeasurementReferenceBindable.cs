/*
 * Shows a point group measurement's reference (touchstone) points as a selectable list, with
 * commands to remove, point at and measure them. The constructor reads the touchstone bucket once
 * and subscribes to selection-changed events, so the list's selected items follow the application
 * selection. OnDispose releases that subscription. The list is built lazily from the bucket's
 * cubbies, and point groups are flattened into their child points. Measuring uses the
 * measurement's instrument, and MeasureAll falls back to the last cycle from the supplied getter.
 * ProcessorRefresh re-raises the command and drive-capability properties so bindings query them
 * again.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.BusinessLogic.Facade;

namespace UI.BusinessLogic.Bindables
{
    public class PointGroupMeasurementReferenceBindable : RefreshableVmBase
    {
        #region logger

        private readonly static ILogIt logger = LogItFactory.Instance.GetLogger("PointGroupMeasurementReferenceBindable");
        #endregion logger

        #region fields

        private readonly IFacade _facade;
        private readonly PointGroupMeasurement _pointGroupMeasurement;
        private readonly IDisposable _selectionChangedToken;
        /// <summary>
        /// Read once in the constructor, so a different touchstone bucket set on the measurement
        /// later is not picked up here.
        /// </summary>
        private InputBucket _touchstoneBucket;
        private CollectionValue<PointToyViewModel> _touchstonePointsDisplay;
        private string _canRemoveReferencePointTooltip;
        /// <summary>
        /// Kept as a getter and called inside MeasureAll, so it reads the cycle list as it is then.
        /// </summary>
        private Func<IList<PointGroupMeasurementCycle>> _cyclesGetter;

        #endregion fields

        #region properties

        public String DateTimeStamp { get; }
        public PointGroupMeasurementReferenceBindable(IFacade facade, PointGroupMeasurement pointGroupMeasurement, Func<IList<PointGroupMeasurementCycle>> cycles)
        {
            _facade = facade;
            _pointGroupMeasurement = pointGroupMeasurement;
            _cyclesGetter = cycles;
            // The "g" format is the current culture's short date plus short time, taken once when
            // this object is built.
            DateTimeStamp = DateTime.Now.ToString("g");

            _touchstoneBucket = pointGroupMeasurement.GetTouchstoneBucket();
            _selectionChangedToken = facade.SelectionManager.Events.Register(SelectionEvents.SelectionChanged,
                input =>
                {
                    // Payloads of any other type are ignored.
                    var sel = input as FacadeSelectionPayload;

                    if(sel == null)
                    {
                        return;
                    }

                    // A selection change can carry both added and removed items (the tree moving
                    // from one point to another); both are applied.
                    if(sel.Added.Any() || sel.Removed.Any())
                    {
                        // Only added items whose view model is a PointToyViewModel are kept, and
                        // Intersect limits them to points in this list, so selecting a point
                        // outside the reference selects nothing here.
                        var added = sel.Added.Select(p => (p as CubbyViewModel).GetToy().GetViewModel()).OfType<PointToyViewModel>();
                        if(added.Any())
                        {
                            var newItems = added.Intersect(TouchstonePointsDisplay.Items);
                            TouchstonePointsDisplay.SelectedItems.AddRange(newItems);
                        }

                        // The variable is reused for the removed items, which are taken out of the
                        // list's selection.
                        added = sel.Removed.Select(p => (p as CubbyViewModel).GetToy().GetViewModel()).OfType<PointToyViewModel>();
                        added.ForEach(t => TouchstonePointsDisplay.SelectedItems.Remove(t));
                    }
                });
        }

        protected override void OnDispose()
        {
            _selectionChangedToken.Dispose();

            base.OnDispose();
        }

        [Refreshable]
        public CollectionValue<PointToyViewModel> TouchstonePointsDisplay
        {
            get
            {
                if(_touchstonePointsDisplay == null)
                {
                    // The item source reads the bucket's children each time it is evaluated. A
                    // null bucket gives a null list, which ParseReferenceForPoints turns into an
                    // empty one.
                    _touchstonePointsDisplay = new CollectionValue<PointToyViewModel>(() => ParseReferenceForPoints(_touchstoneBucket?.Children.OfType<Cubby>().Select(c => c.GetToy()).ToList()), () => null);
                    // Hidden when Items is null or empty, because a null count compared with 0 is
                    // false.
                    _touchstonePointsDisplay.VisibilityCheck = () => _touchstonePointsDisplay.Items?.Count > 0;
                }

                return _touchstonePointsDisplay;
            }
        }

        /// <summary>
        /// Direct points come first, then the cubby children of each point group, one level deep.
        /// For example, a bucket holding point A and group G with B and C gives [A, B, C].
        /// </summary>
        private List<PointToyViewModel> ParseReferenceForPoints(List<Toy> list)
        {
            if(list != null)
            {
                var result = list.Where(e => e is PointToy).Select(e => e.GetViewModel<PointToyViewModel>()).ToList();

                result.AddRange(list.OfType<PointGroupToy>().SelectMany(g => g.Children.OfType<Cubby>().Select(c => c.GetToy().GetViewModel<PointToyViewModel>()).ToList()));

                return result;
            }

            return new List<PointToyViewModel>();
        }

        public string CanRemoveReferencePointTooltip
        {
            get { return _canRemoveReferencePointTooltip; }
            set
            {
                _canRemoveReferencePointTooltip = value;
                RaisePropertyChanged("CanRemoveReferencePointTooltip");
            }
        }

        private void SetCanRemoveReferencePointTooltip(bool value)
        {
            if(value)
            {
                CanRemoveReferencePointTooltip = Localization.Strings.Click_to_delete_reference_point_;
                return;
            }

            CanRemoveReferencePointTooltip = Localization.Strings.Can_t_remove_child_of_PointGroup_;
        }

        public AsyncDelegateCommand<PointToyViewModel> OnRemoveReferencePoint
        {
            get
            {
                return new AsyncDelegateCommand<PointToyViewModel>(async (point) =>
                {
                    var whoHoldsMe = point.Toy.WhoHoldsMe;
                    // Looks for the bucket child that holds the point. If none does, the command
                    // does nothing.
                    var cubbyToDelete = _touchstoneBucket?.Children.FirstOrDefault(c => whoHoldsMe.Contains(c)) as Cubby;
                    if(cubbyToDelete == null)
                    {
                        return;
                    }

                    // Deletes the holding cubby from the bucket through the shared delete command.
                    await new DeleteCommand(_facade, cubbyToDelete.Yield()).Run();
                    return;
                }, clickable);

                // This is the can-execute check. It is false for null or for any point whose path
                // to the root passes a cubby holding a PointGroupToy. As a side effect it sets the
                // tooltip, so the tooltip matches the last point checked.
                bool clickable(PointToyViewModel model)
                {
                    var userCanDeleteThis = model != null && !model.Toy.GetAllPathsToRoot()
                        .SelectMany(t => t.OfType<Cubby>())
                        .Any(c => c.Data is PointGroupToy);

                    SetCanRemoveReferencePointTooltip(userCanDeleteThis);
                    return userCanDeleteThis;
                }
            }
        }

        public async Task PointAt(PointToy pointToy)
        {
            var command = new PointInstrumentCommand(_facade, _pointGroupMeasurement.GetInstrument(), pointToy.Point);
            await command.Run();
        }

        public ICommandBase MeasureAll(PointGroupMeasurementCycle cycle = null)
        {
            // If no cycle is passed, the last cycle is used. If the getter returns null, the cycle
            // stays null.
            cycle = cycle ?? _cyclesGetter()?.Last();
            // The command is returned without being run, and it covers the point toys gathered
            // from the bucket's children and drilled containers.
            return new DriveToPointAndMeasureInCycleCommand(_facade, this._pointGroupMeasurement.GetInstrument(), this._touchstoneBucket.GetSpecificChildToysAndDrillContainers<PointToy>(), cycle, false);
        }

        /// <summary>
        /// True only when the connected instrument's live view model has a drive-to-point profile.
        /// </summary>
        public bool CanDriveToPoint => Instrument?.LiveInstrumentVM?.DriveToPointProfileBind != null;
        public InstrumentToyViewModel Instrument
        {
            get
            {
                Instrument instrument = _pointGroupMeasurement.GetInstrument();
                // The instrument is found among the connected instruments by matching its toy. If
                // the instrument is not connected, the result is null.
                return _facade.InstManager.ConnectedInstruments.FirstOrDefault(i => i.GetToy() == instrument) as InstrumentToyViewModel;
            }
        }

        public async Task MeasureSelected(IEnumerable<PointToy> points, PointGroupMeasurementCycle cycle = null)
        {
            // Unlike MeasureAll, a null cycle is passed on as is, and the command runs at once.
            var command = new DriveToPointAndMeasureInCycleCommand(_facade, _pointGroupMeasurement.GetInstrument(), points.ToList(), cycle, false);
            await command.Run();
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // The getter builds a new command on each read, so raising this makes bindings fetch a
            // new one and run the can-execute check again.
            RaisePropertyChanged("OnRemoveReferencePoint");
            RaisePropertyChanged("CanDriveToPoint");
        }

        #endregion properties
    }
}
