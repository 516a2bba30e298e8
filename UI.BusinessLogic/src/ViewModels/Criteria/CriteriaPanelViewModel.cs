/*
 * Shows criteria for a changing set of items in one pane, combining several items' criteria into
 * one multi view when needed. LoadCriteriaItems, RemoveItemFromPanel, culture changes and item
 * disposal never touch the display directly. Each posts a RebuildPacket to a named queue, whose
 * latest-only list includes that packet type. A background CriteriaQueueProcessor drains the queue
 * and calls Rebuild, which swaps CriteriaItemForDisplay and keeps the dispose-watch tokens for a
 * multi view. A lazily created selection manager drives the Edit and Delete buttons, which merge
 * the selected details into one editor or build a delete command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public class CriteriaPanelViewModel : PaneViewModelBase, ICriteriaPanelViewModel
    {
        #region QueueProcessor
        /// <summary>
        /// Consumer for _queue, started from its constructor at normal priority. Each RebuildPacket
        /// it takes is turned into a call to the host's Rebuild on the processor's thread.
        /// </summary>
        private class CriteriaQueueProcessor : GarsaliaQueueProcessor
        {
            private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CriteriaPanelViewModel"); 
            private readonly CriteriaPanelViewModel _hostVm;

            public CriteriaQueueProcessor(GarsaliaQueue queue, CriteriaPanelViewModel myHost) : base(queue)
            {
                _hostVm = myHost;
                StartProcessor(ThreadPriority.Normal, true);
            }

            /// <summary>
            /// The loop stops once the processor is disposed or the queue shield is active. Any
            /// exception is logged by message and not rethrown, so remaining items in the same
            /// batch are skipped.
            /// </summary>
            public override async Task OnProcessData(List<object> data)
            {
                try
                {
                    foreach (var item in data)
                    {
                        //  bail out if we are going into shutdown state
                        if (_disposed || QueueShieldActive) { break; }
                        
                        if (item is RebuildPacket)
                        {
                            logger.Debug("Criteria Rebuild Processed");
                            var pkt = item as RebuildPacket;
                            if (pkt != null)
                            {
                                // ToList enumerates the packet's sequence here, at processing
                                // time, so a lazy sequence handed to LoadCriteriaItems is
                                // evaluated on this thread rather than the caller's.
                                _hostVm.Rebuild(pkt.NewItems.ToList());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }

                return;
            }
        }

        /// <summary>
        /// Holds the caller's sequence as given, without copying it, until the processor reads it.
        /// </summary>
        private class RebuildPacket
        {
            public IEnumerable<ICriteria> NewItems { get; }

            public RebuildPacket(IEnumerable<ICriteria> newItems)
            {
                NewItems = newItems;
            }
        }
        #endregion QueueProcessor

        #region member variables
        private readonly CriteriaQueueProcessor _queueProcessor;
        /// <summary>
        /// Registers RebuildPacket as a latest-only type on the queue.
        /// </summary>
        private readonly GarsaliaQueueEx _queue = new GarsaliaQueueEx("CriteriaPanelQueue")
        {
            LatestOnlyTypes = new List<Type> { typeof(RebuildPacket) }
        };
        /// <summary>
        /// Current criteria list, replaced whole by Rebuild. The title, button checks and refreshes
        /// all read it.
        /// </summary>
        private List<ICriteria> Items { get; set; } = new List<ICriteria>();

        /// <summary>
        /// Dispose-event registrations made for each item of a multi view. They are dropped
        /// whenever the item set changes and kept on a refresh-only rebuild.
        /// </summary>
        private readonly List<IDisposable> _refreshTokens = new List<IDisposable>();

        private SelectionManagerBase _criteriaSelectionManager = null;
        private readonly IDisposable _token;
        private readonly IDisposable _toyRenamedEventToken;

        //  buttons
        private ButtonValue _editCriteriaButton;
        private ButtonValue _addDatum;
        private ButtonValue _deleteDatum;
        /// <summary>
        /// Snapshot taken at the end of each Rebuild. The next Rebuild compares against it to
        /// detect an unchanged multi-item set.
        /// </summary>
        private List<ICriteria> _previousCriteria = new List<ICriteria>();
        private ICriteriaSetViewModel _criteriaItemForDisplay;

        /// <summary>
        /// While true, Rebuild returns at once and the packet it was handed is not kept.
        /// EnableMultiEditRefreshes only asks the facade to refresh the current Items.
        /// </summary>
        private bool _suppressRefreshes = false;
        #endregion member variables


        public CriteriaPanelViewModel(IFacade facade) : base(facade, false, false, false)
        {
            _queueProcessor = new CriteriaQueueProcessor(_queue, this);
            // The Edit and Delete buttons both decide their enabled state from the selection, so
            // every selection change asks them to re-evaluate. Touching the properties here also
            // creates the buttons.
            _token = CriteriaSelectionManager.SelectedItems.ObserveCollectionChanged().Subscribe(async _ =>
            {
                EditCritieraButton.ProcessorRefresh();
                DeleteDatum.ProcessorRefresh();
            });

            // Only a single-item title includes a name, so a rename matters only when exactly one
            // item is shown and its toy is the renamed one.
            _toyRenamedEventToken = facade.EventAggregator.GetEvent<ToyRenamedEvent>().Subscribe(renamedToy =>
            {
                if (Items.Count == 1 && Items[0].GetToy() == renamedToy)
                {
                    RaisePropertyChanged(nameof(TitleForCriteriaWindow));
                }
            });
        }

        #region ICriteriaPanelViewModel
        [Refreshable]
        public ICriteriaSetViewModel CriteriaItemForDisplay
        {
            get => _criteriaItemForDisplay;
            set
            {
                // Reference comparison. Assigning the same view model raises no change
                // notification.
                if (value == _criteriaItemForDisplay) { return; }
                _criteriaItemForDisplay = value;
                RaisePropertyChanged(nameof(CriteriaItemForDisplay));
            }
        }

        public bool CriteriaAvailable => Items.Any();

        public bool ShowItemColumn => CriteriaItemForDisplay?.ShowItemColumn ?? false;

        public string TitleForCriteriaWindow
        {
            get
            {
                // Zero items gives the plain criteria title, and one item appends its bindable
                // name in brackets. With three items, the title is followed by a space and
                // __0__items_ formatted with 3.
                var titleToUse = Strings.Criteria;
                if (Items.Count == 0) { return titleToUse; }

                if (Items.Count == 1)
                {
                    //  for a single item, show its name
                    var toy = Items[0];
                    return toy == null ? titleToUse : titleToUse + " [" + toy.Name.BindableText + "]";
                }
                else
                {
                    return titleToUse + " " + string.Format(Strings.__0__items_, Items.Count);
                }
            }
        }

        /// <summary>
        /// Returns before the rebuild runs, so Items and the display still hold the old set when
        /// this call returns.
        /// </summary>
        public void LoadCriteriaItems(IEnumerable<ICriteria> items)
        {
            _queue.Enqueue(new RebuildPacket(items));
        }
        #endregion ICriteriaPanelViewModel

        #region Buttons

        [Refreshable]
        public ButtonValue AddDatum
        {
            get
            {
                if (_addDatum == null)
                {
                    // Visible when any item supports GDT checks. A click opens a GDT add dialog on
                    // those items' toys that are IGDTBucket, and returns null so no command is
                    // run.
                    _addDatum = new ButtonValue(() => Strings.Add_Datum, () => Strings.Add_Datum, DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left)
                    {
                        VisibilityCheck =  () => Items.Any(i => i?.SupportsGdtChecks == true),
                        OnUserClicked = () =>
                        {
                            var gdtViewModel = new GDTAddViewModel(Facade, Items.Where(i => i?.SupportsGdtChecks == true)
                                                                                .Select(i => i.GetToy()).OfType<IGDTBucket>().ToList());
                            //  fire and forget
                            gdtViewModel.ShowAndForget();
                            return null;
                        }
                    };
                }
                return _addDatum;
            }
        }

        [Refreshable]
        public ButtonValue EditCritieraButton
        {
            get
            {
                if (_editCriteriaButton == null)
                {
                    // Enabled only when CriteriaItemsWithCommonTypes can produce a detail. A click
                    // opens that detail's editor dialog.
                    _editCriteriaButton = new ButtonValue(() => Strings.Edit, () => Strings.Edit, DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left)
                    {
                        OnUserClicked = () =>
                        {
                            CriteriaItemsWithCommonTypes().GetEditorDialog.ShowAndForget();
                            return null;
                        },
                        EnabledCheck = () => { return CriteriaItemsWithCommonTypes() != null; }
                    };
                }
                return _editCriteriaButton;
            }
        }

        [Refreshable]
        public ButtonValue DeleteDatum
        {
            get
            {
                if (_deleteDatum == null)
                {
                    _deleteDatum = new ButtonValue(() => Strings.Delete, () => Strings.Delete, DisplayPropertyTooltip.None,
                        HorizontalAlignment.Center)
                    {
                        OnUserClicked = () =>
                        {
                            // Each selected GDT detail contributes its check toys, and each toy is
                            // mapped to the first holder of it. Those holders are what get
                            // deleted.
                            var toysToDelete = CriteriaSelectionManager.SelectedItems.OfType<ICriteriaDetailGDT>().SelectMany(i => i.CheckToys)
                                                                               .Select(c => c.GetFirstHolderOfMe());

                            return new DeleteCommand(Facade, toysToDelete, DeletionMode.Default);
                        },
                        EnabledCheck = () => { return CriteriaSelectionManager.SelectedItems.Any() && CriteriaSelectionManager.SelectedItems.All(i => i is ICriteriaDetailGDT); }
                    };
                }
                return _deleteDatum;
            }
        }
        #endregion Buttons


        /// <summary>
        /// Produces one detail covering the whole selection, or null. An empty selection gives
        /// null, and one selected item is returned as it is whatever its type. Several items are
        /// merged only if all share one concrete kind. For example, two length details give a
        /// MultiCriteriaDetailLength over both, while one length plus one angle detail matches no
        /// branch and gives null. Cast throws if any selected item is not an ICriteriaDetail.
        /// </summary>
        private ICriteriaDetail CriteriaItemsWithCommonTypes()
        {
            var selection = CriteriaSelectionManager.SelectedItems.Cast<ICriteriaDetail>().ToList();
            if (!selection.Any()) { return null; }
            if (selection.Count == 1) { return selection[0]; }

            var gdtItems =  selection.OfType<CriteriaDetailGDT>().ToList();
            if (gdtItems.Count == selection.Count)
            {
                return new MultiCriteriaDetailGDT(gdtItems, Facade);
            }
            var lengthItems = selection.OfType<CriteriaDetailLength>().ToList();
            if (lengthItems.Count == selection.Count)
            {
                // OfType narrows the items to the generic base type the multi constructor takes.
                return new MultiCriteriaDetailLength(lengthItems.OfType<CriteriaDetailViewModel<LengthValue, DisplayLength>>().ToList(), Facade);
            }
            var angleItems = selection.OfType<CriteriaDetailAngle>().ToList();
            if (angleItems.Count == selection.Count)
            {
                return new MultiCriteriaDetailAngle(angleItems.OfType<CriteriaDetailViewModel<AngleValue, DisplayAngle>>().ToList(), Facade);
            }

            //  the only way we'll hit this is if we select a mixed of length and angle datums - basically a multi within a multi
            var subMulti = selection.OfType<MultiCriteriaDetailLength>().ToList();
            if (subMulti.Count == selection.Count)
            {
                //  this operation should be safe, the use of a base lister flattens it out
                return new MultiCriteriaDetailLength(subMulti.SelectMany<MultiCriteriaDetailLength, CriteriaDetailViewModel<LengthValue, DisplayLength>>(mcl => mcl.SourceItems).ToList(), Facade);
            }
            // Same flattening for a selection made only of multi-angle details: their SourceItems
            // are joined into one new multi.
            var subMultiAngle = selection.OfType<MultiCriteriaDetailAngle>().ToList();
            if (subMultiAngle.Count == selection.Count)
            {
                //  this operation should be safe, the use of a base lister flattens it out
                return new MultiCriteriaDetailAngle(subMultiAngle.SelectMany<MultiCriteriaDetailAngle, CriteriaDetailViewModel<AngleValue, DisplayAngle>>(mcl => mcl.SourceItems).ToList(), Facade);
            }

            var multiGdt = selection.OfType<MultiCriteriaDetailGDT>().ToList();
            if (multiGdt.Count == selection.Count)
            {
                //  this operation should be safe, the use of a base lister flattens it out
                return new MultiCriteriaDetailGDT(multiGdt.SelectMany(multi => multi.SourceCritDetails).Cast<CriteriaDetailGDT>().ToList(), Facade);
            }

            return null;
        }

        /// <summary>
        /// Pairs with EnableMultiEditRefreshes. Every Rebuild between the two calls is ignored.
        /// </summary>
        public void SuppressMultiEditRefreshes()
        {
            _suppressRefreshes = true;
        }

        /// <summary>
        /// Contains no await, so it runs to completion synchronously. It refreshes each item
        /// currently in Items rather than replaying any skipped rebuild.
        /// </summary>
        public async Task EnableMultiEditRefreshes()
        {
            _suppressRefreshes = false;
            Items.ToList().ForEach(mp => Facade.RequestRefresh(mp));
        }

        /// <summary>
        /// Inputs that are not ICriteria, or are not in Items, are ignored. Only the first
        /// occurrence is removed from a copy. Items stays unchanged until the queued rebuild is
        /// processed.
        /// </summary>
        public void RemoveItemFromPanel(IToyViewModel toyVmToRemove)
        {
            if (!(toyVmToRemove is ICriteria itemToRemove)) { return; }

            var newSet = Items.ToList();
            if (Items.Contains(itemToRemove))
            {
                newSet.Remove(itemToRemove);
                _queue.Enqueue(new RebuildPacket(newSet));
            }
        }

        /// <summary>
        /// OfType filters out selected objects that are not ICriteriaDetail, unlike the Cast in
        /// CriteriaItemsWithCommonTypes. The result is lazy and reads the selection when
        /// enumerated.
        /// </summary>
        public IEnumerable<ICriteriaDetail> GetSelectedItems 
        {
            get { return CriteriaSelectionManager.SelectedItems.OfType<ICriteriaDetail>(); }
        }

        #region Pane Override
        public override void OnCultureChanged()
        {
            base.OnCultureChanged();

            // Requeues the same list. For a multi-item set, the next Rebuild finds no mismatch and
            // takes the refresh-only path.
            _queue.Enqueue(new RebuildPacket(Items));
        }

        /// <summary>
        /// Runs on the queue processor's thread.
        /// </summary>
        private void Rebuild(List<ICriteria> items)
        {
            if (_suppressRefreshes)
            {
                return;
            }

            // Items is replaced before the refresh-only test, so that test compares the new list
            // against _previousCriteria.
            Items = items;

            //  clean up any existing hosted event subscriptions
            CriteriaItemForDisplay?.CriteriaItems.ForEach(item => item.ItemNameColumnVisible = false);

            // Refresh-only needs more than one item, no mismatch against the previous set, and an
            // existing display. Previous [A,B] and new [A,B] refresh in place, while new [A,C]
            // builds a fresh multi view and drops the old tokens.
            var refreshOnly = Items.Count > 1 && !_previousCriteria.FindMismatchedElements(Items.ToList()).Any() && CriteriaItemForDisplay != null;
            if (!refreshOnly)
            {
                _refreshTokens.ForEach(refToken => refToken?.Dispose());
                _refreshTokens.Clear();
            }

            var existingVm = CriteriaItemForDisplay;
            //  no data available to show, so just wipe out the spreadsheet
            if (Items.Count == 0)
            {
                CriteriaItemForDisplay = null;
                
            }
            else if (Items.Count == 1)
            {
                //  normal, single item
                if (Items[0].Criteria != CriteriaItemForDisplay)
                {
                    CriteriaItemForDisplay = Items[0].Criteria;
                    CriteriaItemForDisplay.ProcessorRefresh();
                    CriteriaItemForDisplay?.CriteriaItems.ForEach(item => item.ItemNameColumnVisible = false);
                }
            }
            else if (refreshOnly)
            {
                //  no issue here, force a refresh
                Facade.RequestRefresh(CriteriaItemForDisplay);
            }
            else
            {
                //  build the data to show into the ViewModel (eventually)
                CriteriaItemForDisplay = new MultiCriteriaSetViewModel(Items.Select(i => i.Criteria).ToList(), Facade, () =>
                                  {
                                      RaisePropertyChanged(nameof(ShowItemColumn));
                                  });

                //  watch for events that would cause a rebuild here
                foreach (var item in Items)
                {
                    // Items is read when the dispose event fires, so the queued packet carries
                    // whatever list is current at that moment.
                    var tok = item.EventManager.Register(ToyVmEvent.Dispose, () =>
                    {
                        _queue.Enqueue(new RebuildPacket(Items));
                    });
                    _refreshTokens.Add(tok);
                }
            }

            // Only a replaced multi view is disposed here; a single item's own Criteria set is
            // never disposed by this method. The selection is then reset so visibility and button
            // states are recomputed.
            if (existingVm is MultiCriteriaSetViewModel && !ReferenceEquals(CriteriaItemForDisplay, existingVm))
            {
                existingVm.Dispose();

                //  force a rebuild of visibilty and pass through screen logic for button enabling
                CriteriaSelectionManager.SelectionChanged(null, null, true);
            }
            //  store it off for checking against new rebuilds
            _previousCriteria = Items.ToList();

            //  notify of state changes
            RaisePropertyChanged(nameof(CriteriaAvailable));
            // The title depends on Items, which Rebuild has just replaced.
            RaisePropertyChanged(nameof(TitleForCriteriaWindow));
            RaisePropertyChanged(nameof(ShowItemColumn));

            //  refresh buttons after the etire rebuild
            Facade.RequestRefresh(AddDatum);
        }
        #endregion PaneOverride

        #region Plugomatic properties

        /// <summary>
        /// Created on first access. The constructor reads it, so it exists from construction on.
        /// </summary>
        public SelectionManagerBase CriteriaSelectionManager => _criteriaSelectionManager ?? (_criteriaSelectionManager = new SelectionManagerBase("CriteriaSelectionManager"));
        #endregion Plugomatic properties
        /// <summary>
        /// Re-raises the two properties derived from Items, along with the base refresh.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            RaisePropertyChanged(nameof(CriteriaAvailable));
            RaisePropertyChanged(nameof(TitleForCriteriaWindow));
        }

        /// <summary>
        /// The queue processor is disposed first; its loop checks the disposed flag and stops
        /// taking further packets.
        /// </summary>
        protected override void OnDispose()
        {
            _queueProcessor?.Dispose();
            _token.Dispose();
            _toyRenamedEventToken.Dispose();
            _criteriaSelectionManager?.Dispose();
            base.OnDispose();
        }
    }
}
