/*
 * A base view model for a report-input panel that keeps a selection of cubby view models and loads
 * items derived from that selection into a sub panel it creates on first use. The constructor
 * subscribes to SelectedItems, so each change reloads the sub panel through the abstract
 * GetItemsToLoad and asks the facade to refresh this object. The selection changes through
 * UpdateSelection, which replaces it; through SelectionChanged, which merges tree changes; and
 * through the row-removal command, which picks a neighbouring row to select.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.Settings;
using UI.Localization;
using UI.Settings;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Subclasses supply the sub panel contents through GetItemsToLoad.
    /// </summary>
    public abstract class ReportInputsBindableBase : RefreshableVmBase, ISelectionChanged
    {
        /// <summary>
        /// The toy whose first holder gives the parent cubby shown by this panel.
        /// </summary>
        private readonly Toy        _toy;
        private readonly IDisposable _token;
        /// <summary>
        /// Created by the SelectedItems getter on first access, which is inside the constructor.
        /// </summary>
        private SafeObservableCollection<ICubbyViewModel> _selectedItems;
        private ButtonValue         _removeInputs;
        private ISubPanel           _subMap;
        public IFacade Facade { get; }

        public SafeObservableCollection<ICubbyViewModel> SelectedItems
            => _selectedItems ?? (_selectedItems = new SafeObservableCollection<ICubbyViewModel> {NeverOnUiThread = false});

        /// <summary>
        /// The subscription fires for every change notification, so a Clear followed by adds can
        /// reload the sub panel and request a refresh more than once.
        /// </summary>
        public ReportInputsBindableBase(IFacade facade, Toy toy)
        {
            Facade = facade;
            _toy = toy;
            _token = SelectedItems.ObserveCollectionChanged()
                                  .Subscribe(
                                             a =>
                                             {
                                                 UpdateReportItemOptionsVm();
                                                 Facade.RequestRefresh(this);
                                             });
        }

        /// <summary>
        /// This is resolved through the facade on every access rather than cached, so it follows
        /// the current holder of the toy.
        /// </summary>
        public ICubbyViewModel CubbyVm => Facade.ViewModelForCubby(_toy.GetFirstHolderOfMe());

        /// <summary>
        /// The button is built once; it counts as enabled only when CubbyVm exists and has
        /// children, and a null CubbyVm gives false. On click it returns a DeleteCommand over the
        /// Cubby of every current child.
        /// </summary>
        [Refreshable]
        public ButtonValue RemoveInputs
            => _removeInputs ?? (_removeInputs = new ButtonValue(null,
                                                                 null,
                                                                 DisplayPropertyTooltip.None,
                                                                 HorizontalAlignment.Left)
                                     {
                                         EnabledCheck = () => CubbyVm?.Children.Any() ?? false,
                                         OnUserClicked = ()
                                                             => new DeleteCommand(Facade,
                                                                                  CubbyVm
                                                                                     .Children.Select(cubVm => (cubVm as ICubbyViewModel)?.Cubby))
                                                 //Delete all report data - rows, features, cols, etc.
                                     });

        /// <summary>
        /// A new command is built on each get, and a null row is ignored. The delete is wrapped in
        /// a GenericCommand so that Do can adjust the selection, while Undo only reverses the
        /// delete.
        /// </summary>
        public DelegateCommand<ICubbyViewModel> RemoveThisRowCommand
            => new DelegateCommand<ICubbyViewModel>(async cub =>
                                                    {
                                                        if (cub == null)
                                                        {
                                                            return;
                                                        }

                                                        var             c      = new GenericCommand(Facade);
                                                        var             delCmd = new DeleteWithCosmeticSweepCommand(Facade, cub.Cubby.Yield());
                                                        // This is captured by OnDo and chosen before the
                                                        // delete runs, while the row can still be found in
                                                        // Children.
                                                        ICubbyViewModel nextSelected = null; //when removing the last one - select the first one
                                                        c.OnDo = async () =>
                                                                 {
                                                                     //Maintain the selection, but don't err out when the child is not there to remove
                                                                     if (SelectedItems.Count == 1 && SelectedItems.Contains(cub) && CubbyVm.Children.Count > 1)
                                                                     {
                                                                         // A neighbour is chosen only when the removed row is
                                                                         // the sole selection and other rows remain. With
                                                                         // children [A,B,C], removing B gives index 1 and
                                                                         // count 3 > 2, so C is selected. Removing C gives
                                                                         // index 2, and 3 > 3 is false, so A is selected.
                                                                         int indexOfCurSelection = CubbyVm.Children.IndexOf(cub);
                                                                         if (CubbyVm.Children.Count > indexOfCurSelection + 1) //There is another selection after the one being removed
                                                                         {
                                                                             nextSelected = CubbyVm.Children[indexOfCurSelection + 1] as ICubbyViewModel;
                                                                         }
                                                                         else //just use the first one
                                                                         {
                                                                             // The first child is read before the delete, so it
                                                                             // is never the row being removed here, because that
                                                                             // row is last.
                                                                             nextSelected = CubbyVm.Children.FirstOrDefault() as ICubbyViewModel;
                                                                         }
                                                                     }
                                                                     else if (CubbyVm.Children.Count == 1)
                                                                     {
                                                                         // Removing the only row empties the selection before
                                                                         // the delete, so no deleted row stays selected.
                                                                         SelectedItems.Clear();
                                                                     }

                                                                     // The delete runs after the neighbour lookup because
                                                                     // IndexOf needs the row still present.
                                                                     await delCmd.Do();
                                                                     if (nextSelected != null)
                                                                     {
                                                                         // Clear and Add are separate changes, and each one
                                                                         // triggers the subscription set up in the
                                                                         // constructor.
                                                                         SelectedItems.Clear();
                                                                         SelectedItems.Add(nextSelected); //select the next one
                                                                     }
                                                                 };
                                                        c.OnUndo = async () => { await delCmd.Undo(); };
                                                        await c.Run();
                                                    });

        /// <summary>
        /// The list must not be null. Entries that are not ICubbyViewModel are dropped, and an
        /// empty list leaves the selection cleared.
        /// </summary>
        public void UpdateSelection(IList reportItemsSelectedItems)
        {
            SelectedItems.Clear();
            if (reportItemsSelectedItems.Count > 0)
            {
                SelectedItems.AddRange(reportItemsSelectedItems.OfType<ICubbyViewModel>().ToList());
            }
        }

        protected void UpdateReportItemOptionsVm()
        {
            // This returns before SubMap is touched, so under unit tests no sub panel is requested
            // from the injector.
            if (Globals.InUnitTest)
            {
                return;
            }

            SubMap.LoadItems(GetItemsToLoad());
        }

        protected abstract IEnumerable<object> GetItemsToLoad();

        /// <summary>
        /// The sub panel is reloaded before the base refresh runs.
        /// </summary>
        public override void ProcessorRefresh()
        {
            UpdateReportItemOptionsVm();
            base.ProcessorRefresh();
        }

        /// <summary>
        /// The sub panel is resolved from the injector on first use, and OnDispose disposes it only
        /// if it was created.
        /// </summary>
        public ISubPanel SubMap => _subMap ?? (_subMap = Injector.GetInstance<ISubPanel>());

        protected override void OnDispose()
        {
            _subMap?.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// The new selection is the current one with removed nodes taken out and added nodes
        /// appended. For example, current [A,B] with removed [B] and added [C] gives [A,C], which
        /// Synchronize then applies. Nodes that are not ICubbyViewModel are ignored on both sides.
        /// </summary>
        public void SelectionChanged(List<IDataTreeNode> addedNodes,
                                     List<IDataTreeNode> removedNodes,
                                     SelectionSource     selectionSource,
                                     bool                controlKeyDown)
        {
            // maintain the current selection
            List<ICubbyViewModel> currentSelection = SelectedItems.ToList();

            // remove nodes that are no longer selected
            removedNodes.OfType<ICubbyViewModel>()
                        .ForEach(r => currentSelection.Remove(r));

            // add newly selected nodes
            currentSelection.AddRange(addedNodes.OfType<ICubbyViewModel>());

            // update selection
            SelectedItems.Synchronize(currentSelection);
        }
    }
}
