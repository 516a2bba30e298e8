namespace UI.Reporting.Wpf.Helpers
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using BusinessLogic;
    using BusinessLogic.Prompting;
    using BusinessLogic.ViewModels.Base;
    using BusinessLogic.ViewModels.Toys.Drawings;
    using Interfaces.Data;
    using Interfaces.Prompting;
    using GARSALIA.Core;
    using Settings;

    /// <summary>
    /// Manages the selection for the drawing.
    /// </summary>
    public class DrawingSelectionManager : RefreshableVmBase
    {
        /// <summary>
        /// The selected items.
        /// </summary>
        private SafeObservableCollection<DrawingItemBaseToyViewModel> _selectedItems;

        /// <summary>
        /// The supress events.
        /// </summary>
        private bool _supressEvents;

        /// <summary>
        /// The facade.
        /// </summary>
        private IFacade _facade;

        /// <summary>
        /// The event manager.
        /// </summary>
        private readonly EventManager<DrawingSelectionEvents> _eventManager;

        /// <summary>
        /// The seletion changed token.
        /// </summary>
        private IDisposable _seletionChangedToken;

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingSelectionManager"/> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        public DrawingSelectionManager(IFacade facade)
        {
            this._facade = facade;
            // NeverOnUiThread is false, so collection changes may be raised on the UI thread,
            // where the handler sets IsSelected on items that are bound to WPF elements.
            this._selectedItems = new SafeObservableCollection<DrawingItemBaseToyViewModel> { NeverOnUiThread = false };
            // Every add, remove or clear on the collection passes through SelectionChanged. The
            // token is kept so OnDispose can end the subscription.
            this._seletionChangedToken = this._selectedItems.ObserveCollectionChanged().Subscribe(this.SelectionChanged);
            this._eventManager = new EventManager<DrawingSelectionEvents>(DrawingSelectionEvents.Disposed);
        }

        /// <summary>
        /// Gets the event manager.
        /// </summary>
        /// <value>The event manager.</value>
        public EventManager<DrawingSelectionEvents> EventManager
        {
            get
            {
                return this._eventManager;
            }
        }

        /// <summary>
        /// Gets or sets the selected items.
        /// </summary>
        /// <value>The selected items.</value>
        public SafeObservableCollection<DrawingItemBaseToyViewModel> SelectedItems
        {
            get
            {
                return this._selectedItems;
            }

            set
            {
                // Replacing the collection moves the subscription to the new collection, so its
                // changes reach SelectionChanged and the event manager.
                this._seletionChangedToken?.Dispose();
                this._selectedItems = value;
                this._seletionChangedToken = value?.ObserveCollectionChanged().Subscribe(this.SelectionChanged);
            }
        }

        /// <summary>
        /// Sets the selection.
        /// </summary>
        /// <param name="itemsToAdd">The items to add.</param>
        /// <param name="itemsToRemove">The items to remove.</param>
        public void SetSelection(System.Collections.Generic.List<DrawingItemBaseToyViewModel> itemsToAdd, System.Collections.Generic.List<DrawingItemBaseToyViewModel> itemsToRemove = null)
        {
            // prevent infinite loop
            this._supressEvents = true;
            // Items that appear in both lists are not removed, so they keep their place and their
            // selected state. They are not removed and then added again.
            if (itemsToRemove != null)
            {
                foreach (DrawingItemBaseToyViewModel item in itemsToRemove.Except(itemsToAdd ?? new System.Collections.Generic.List<DrawingItemBaseToyViewModel>()))
                {
                    this._selectedItems.Remove(item);
                }
            }

            if (itemsToAdd != null)
            {
                foreach (DrawingItemBaseToyViewModel item in itemsToAdd)
                {
                    // AddIfNew skips items that are already selected, so an item listed twice is
                    // still held only once.
                    this._selectedItems.AddIfNew(item);
                }
            }

            // Per-item SelectionChanged events are held back during the batch. One event is then
            // fired for the whole batch. The per-item handler still sets IsSelected and still
            // reaches the prompting manager.
            this._supressEvents = false;
            this._eventManager.Fire(DrawingSelectionEvents.SelectionChanged);
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection()
        {
            // Items are deselected here because a reset from Clear is unlikely to carry OldItems.
            // Without this loop the cleared items would stay marked as selected.
            foreach (DrawingItemBaseToyViewModel drawingItemBaseToyViewModel in this.SelectedItems)
            {
                drawingItemBaseToyViewModel.IsSelected = false;
            }

            this.SelectedItems.Clear();
        }

        /// <summary>
        /// Add an item the the selection.
        /// </summary>
        /// <param name="toAdd">The item to add.</param>
        public void AddToSelection(DrawingItemBaseToyViewModel toAdd)
        {
            // A duplicate add is ignored, so no second change event is raised and the prompt is
            // not called again.
            this.SelectedItems.AddIfNew(toAdd);
        }

        /// <summary>
        /// Remove an item from the selection.
        /// </summary>
        /// <param name="toRemove">The item to remove.</param>
        public void RemoveFromSelection(DrawingItemBaseToyViewModel toRemove)
        {
            // The Contains check means that removing an item that is not selected raises no
            // change.
            if (this.SelectedItems.Contains(toRemove))
            {
                this.SelectedItems.Remove(toRemove);
            }
        }

        /// <summary>
        /// Handles the selection changed.
        /// </summary>
        /// <param name="args">The args.</param>
        private void SelectionChanged(System.Reactive.EventPattern<NotifyCollectionChangedEventArgs> args)
        {
            var eventArgs = args.EventArgs;
            // SetSelection sets this flag so that a batch fires one SelectionChanged event instead
            // of one per item.
            if (!this._supressEvents)
            {
                this._eventManager.Fire(DrawingSelectionEvents.SelectionChanged);
            }

            // check for a prompt for the new selection
            // but only if the items were added (not a clear)
            if (eventArgs.NewItems != null)
            {
                // Only added items are marked as selected and offered to the prompt. Removals and
                // clears never start a prompt step.
                var newItems = eventArgs.NewItems.OfType<DrawingItemBaseToyViewModel>().ToList();

                foreach (DrawingItemBaseToyViewModel item in newItems)
                {
                    item.IsSelected = true;
                }

                // Only send selectable items to the prompting manager.
                if (this._facade.PromptingManager.PromptingActive)
                {
                    IPromptStep step = this._facade.PromptingManager.ActivePrompt.CurrentStep;
                    if (step is SelectionStep selectionStep)
                    {
                        // Added items that the current selection step rejects are filtered out. If
                        // none are left, the prompting manager is not called at all.
                        var selectableItems = newItems.Where(item => selectionStep.IsSelectable(item)).ToList();
                        if (selectableItems.Any())
                        {
                            this._facade.PromptingManager.SelectionChanged(selectableItems, SelectionSource.Drawing);
                        }
                    }
                }
            }

            // Removed items are marked as not selected here, which keeps IsSelected in step with
            // the collection on a single removal.
            if (eventArgs.OldItems != null)
            {
                foreach (object item in eventArgs.OldItems)
                {
                     if (item is DrawingItemBaseToyViewModel castItem)
                     {
                         castItem.IsSelected = false;
                     }
                }
            }
        }

        /// <summary>
        /// Clean up any resource being used.
        /// </summary>
        protected override void OnDispose()
        {
            // The event manager is disposed before the subscription. A collection change that
            // arrives between the two calls could still try to fire on a manager that is already
            // disposed.
            this._eventManager?.Dispose();
            this._seletionChangedToken?.Dispose();
            base.OnDispose();
        }
    }
}
