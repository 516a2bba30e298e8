using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// Base class for showing the number of items that are being selected
    /// </summary>
    public class SelectionManagerBase : IDisposable
    {
        /// <summary>
        /// Queue that synchronizes requests to the thread that handles PMI selection
        /// </summary>
        private readonly GarsaliaQueueEx _queue;

        /// <summary>
        /// Items in the queue are handled with this object
        /// </summary>
        private SelectionManagerProcessor _selectionManagerProcessor;

        /// <summary>
        /// The current selected items
        /// </summary>
        private SafeObservableCollection<ISelectionItem> _selectedItems;

        public SafeObservableCollection<ISelectionItem> SelectedItems
        {
            get => _selectedItems;
        }

        /// <summary>
        /// Called from a region model - this will make the queue and _selectedItems
        /// collection
        /// </summary>
        /// <param name="selectionManagerName"></param>
        public SelectionManagerBase(string selectionManagerName)
        {
            // create processing queue
            _queue = new GarsaliaQueueEx(selectionManagerName);

            // create collection
            _selectedItems = new SafeObservableCollection<ISelectionItem>
            {
                NeverOnUiThread = false
            };

            // create a processor to handle commands from the queue
            _selectionManagerProcessor = new SelectionManagerProcessor(_queue, SelectionChangedInternal);
        }

        #region SelectionManagerProcessing
        /// <summary>
        /// Selection manager processor
        /// </summary>
        internal class SelectionManagerProcessor : GarsaliaQueueProcessor
        {
            /// <summary>
            /// The code to run when we get a valid selection to change
            /// </summary>
            private readonly Action<SelectionChangedPacket> _selectionChanged;

            /// <summary>
            /// Creation - also starts the processor listening for requests on the queue!
            /// </summary>
            /// <param name="queueToProcess">The queue we're listening for messages on</param>
            /// <param name="selectionChanged">The function to do work with these messages</param>
            public SelectionManagerProcessor(GarsaliaQueue queueToProcess,
                Action<SelectionChangedPacket> selectionChanged)
                : base(queueToProcess)
            {
                // The callback is assigned before the processor starts so the first dequeued item
                // never sees it null.
                _selectionChanged = selectionChanged;

                // start the processor
                StartProcessor(ThreadPriority.Normal, true);
            }

            /// <summary>
            /// Queue event to process results from the queue
            /// </summary>
            /// <param name="data">Data from the queue</param>
            /// <returns>Task</returns>
            public override async Task OnProcessData(List<object> data)
            {
                // Items are handled one at a time in queue order; anything that is not a packet is
                // ignored.
                foreach (var item in data)
                {
                    if (item is SelectionChangedPacket packet)
                    {
                        _selectionChanged(packet);
                    }
                }
            }
        }
        #endregion
        #region SelectionManager
        /// <summary>
        /// Queue messages sent to _selectionManager to keep things orderly
        /// </summary>
        internal class SelectionChangedPacket
        {
            /// <summary>
            /// List of objects that have been just selected
            /// </summary>
            public List<ISelectionItem> Added { get; set; }

            /// <summary>
            /// List of objects that are going to be deselected
            /// </summary>
            public List<ISelectionItem> Removed { get; set; }

            /// <summary>
            /// True if we should clear the entire selection and start over
            /// </summary>
            public bool ClearAll { get; set; }
        }

        private void SelectionChangedInternal(SelectionChangedPacket selectionChanged)
        {
            //shut off the events
            _selectedItems.ShutOffCollectionChangedEventsOnUiThread = true;

            if (selectionChanged.ClearAll)
            {
                _selectedItems.Clear();// remove everything that was previously selected
            }
            // Removal runs after addition, so an item listed in both Added and Removed ends up
            // deselected.
            _selectedItems.AddRange(selectionChanged.Added); //add everything thats now selected
            _selectedItems.RemoveRange(selectionChanged.Removed);  //remove anything that has now been deselected

            _selectedItems.ShutOffCollectionChangedEventsOnUiThread = false;
        }


        /// <summary>
        /// This method is called from another addin when one of items is selected
        /// </summary>
        /// <param name="added"></param>
        /// <param name="removed"></param>
        /// <param name="clearAll"></param>
        public void SelectionChanged(List<ISelectionItem> added, List<ISelectionItem> removed, bool clearAll)
        {

            // Requests are queued rather than applied directly so that changes from any thread are
            // applied in arrival order on the processor thread.
            _queue.Enqueue(new List<object> {
                new SelectionChangedPacket()
                {
                    // Null lists become empty lists so SelectionChangedInternal can pass them to
                    // AddRange and RemoveRange without null checks.
                    Added = added ?? new List<ISelectionItem>(),
                    Removed = removed ?? new List<ISelectionItem>(),
                    ClearAll = clearAll
                }
            });

        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The processor is disposed only on an explicit Dispose; the finalizer path
                    // does nothing here.
                    _selectionManagerProcessor.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
