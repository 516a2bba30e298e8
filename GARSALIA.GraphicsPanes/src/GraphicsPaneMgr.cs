/*
 * Keeps a set of graphics panes and fans operations out to every pane in it. Every read or write
 * of the set locks the set itself, and broadcasts run each pane's call while that lock is held.
 * FirstPaneAdded fires when the set goes from empty to one pane, through either AddPane or Accept.
 * Dispose disposes the event manager, removes all graphics, then shuts every pane down and waits
 * for them.
 */
using GARSALIA.Core;
using GARSALIA.Graphics;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GARSALIA.GraphicsPanes
{
    public class GraphicsPaneMgr : IGraphicsPaneMgr, IDisposable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(GraphicsPaneMgr));

        /// <summary>
        /// Also the lock object, which Accept on another manager takes when it moves a pane out of
        /// this set.
        /// </summary>
        private HashSet<IGraphicsPane> _panes = new HashSet<IGraphicsPane>();

        public EventManager<GraphicsEvents> EventManager { get; } = new EventManager<GraphicsEvents>(GraphicsEvents.Disposed);

        public IGraphicsPane AddPane(bool filtered, IGraphicsTranslatorSet translatorSet, object attachPoint, 
            IGraphicsPaneContainer graphicsPaneContainer, bool visualEffectsEnabled, UnitsProfile graphicsUnitsProfile,
            IGraphicsProviderFactory factory)
        {
            lock (_panes)
            {
                var myTranslatorSet = translatorSet;
                // A null translator set creates no pane and returns null.
                if (myTranslatorSet is null)
                    return null;
                var pane = new GraphicsPane(
                    filtered, myTranslatorSet, attachPoint, graphicsPaneContainer,
                    visualEffectsEnabled, graphicsUnitsProfile, factory);
                _panes.Add(pane);
                // The set was empty before this add, so add, remove, add fires FirstPaneAdded
                // twice.
                if (_panes.Count == 1)
                {
                    EventManager.Fire(GraphicsEvents.FirstPaneAdded);
                }
                return pane;
            }
        }

        public void RemovePane(IGraphicsPane pane)
        {
            lock (_panes)
            {
                // The handle returned by the pane's Shutdown is not waited on here.
                _panes.Remove(pane);
                pane.Shutdown();
            }
        }

        public IEnumerable<IGraphicsPane> GetPanes()
        {
            // Returns a copy of the set taken under the lock, so callers can enumerate it while
            // panes are added or removed.
            lock (_panes)
            {
                return _panes.ToList();
            }
        }

        public void Accept(IGraphicsPane graphicsPane, IGraphicsPaneMgr currentOwner)
        {
            // Without this check the pane would be removed and re-added, which re-fires
            // FirstPaneAdded when it is the only pane.
            if (this == currentOwner)
                return;
            // An owner that is null or not a GraphicsPaneMgr is left untouched, and the pane is
            // simply added here.
            var ownerPanes = (currentOwner as GraphicsPaneMgr)?._panes;
            if (ownerPanes != null)
            {
                lock (ownerPanes)
                {
                    ownerPanes.Remove(graphicsPane);
                }
            }
            lock (_panes)
            {
                _panes.Add(graphicsPane);
                if (_panes.Count == 1)
                {
                    EventManager.Fire(GraphicsEvents.FirstPaneAdded);
                }
            }
        }

        private void BroadcastToAllPanes(Action<IGraphicsPane> act)
        {
            // Panes cannot be added or removed during a broadcast, but a slow pane call blocks
            // every other locked member meanwhile.
            lock(_panes)
            {
                foreach (var pane in _panes)
                {
                    act(pane);
                }
            }
        }

        public void UpdateGraphicsForObjects(IEnumerable<object> objs, int updateLevel = 999)
        {
            BroadcastToAllPanes(p => p.UpdateGraphicsForObjects(objs, updateLevel));
        }

        public void RemoveGraphicsForObjects(IEnumerable<object> objs)
        {
            BroadcastToAllPanes(p => p.RemoveGraphicsForObjects(objs));
        }

        public void RemoveAndUpdateGraphicsForObjects(IEnumerable<object> objs)
        {
            BroadcastToAllPanes(p => p.RemoveAndUpdateGraphicsForObjects(objs));
        }

        public void RemoveAllGraphics()
        {
            BroadcastToAllPanes(p => p.RemoveAllGraphics());
        }

        public ManualResetEvent Shutdown()
        {
            var waitHandles = new List<WaitHandle>();
            lock(_panes)
            {
                foreach(var pane in _panes)
                {
                    var probablyNull = pane.Shutdown();
                    if (probablyNull != null)
                        waitHandles.Add(probablyNull);
                }
            }
            // Skipped when no pane returned a handle, since WaitAll rejects an empty array.
            if (waitHandles.HasElements())
                WaitHandle.WaitAll(waitHandles.ToArray());
            // Every collected handle is signaled by now, so the returned event starts signaled and
            // waiting on it returns at once.
            return new ManualResetEvent(true);
        }

        public void PauseGraphicalUpdates()
        {
            BroadcastToAllPanes(p => p.PauseGraphicalUpdates());
        }

        public void ResumeGraphicalUpdates()
        {
            // Drains every pane's queue before any pane is told to resume.
            WaitForQueueToCatchUp();
            BroadcastToAllPanes(p => p.ResumeGraphicalUpdates());
        }

        public void WaitForQueueToCatchUp()
        {
            BroadcastToAllPanes(p => p.WaitForQueueToCatchUp());
        }

        public double SelectionProximityInInches
        {
            get
            {
                // Reads from whichever pane the set enumerates first, outside the lock; with no
                // panes the value is 0.
                IGraphicsPane firstPane = null;
                lock (_panes)
                {
                    if(_panes.HasElements())
                        firstPane = _panes.First();
                }
                if (firstPane == null)
                    return 0;
                return firstPane.SelectionProximityInInches;
            }
            set
            {
                // Only panes present now receive the value; panes added later do not get it from
                // here.
                BroadcastToAllPanes(p => p.SelectionProximityInInches = value);
            }
        }

        public void ForceHardRefresh(bool pushCanvasSize = false)
        {
            BroadcastToAllPanes(p => p.ForceHardRefresh(pushCanvasSize));
        }

        public void SetAxisTriadFrame(NTransform newTriadTransform)
        {
            BroadcastToAllPanes(p => p.SetAxisTriadFrame(newTriadTransform));
        }

        public void Dispose()
        {
            EventManager?.Dispose();
            RemoveAllGraphics();
            Shutdown()?.WaitOne();
        }
    }
}
