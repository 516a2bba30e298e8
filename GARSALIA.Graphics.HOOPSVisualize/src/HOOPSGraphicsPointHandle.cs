/*
 * Tracks the slot one point takes in a shell that many points share: _shellKey and the vertex
 * index _ptIdx. When a point is added, its owner and the handle are appended to the provider's
 * LivePoints and LivePointHandles lists, keyed by the shell's instance ID, so each list index
 * matches the vertex index in that shell. Removing a point deletes the vertex and the entries at
 * that same index, moves the later handles' indices down by one, and deletes the shell once it is
 * empty. Both methods take the LivePoints lock before the LivePointHandles lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HPS;

using GARSALIA;
using GARSALIA.Geometry;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class HOOPSGraphicsPointHandle
    {
        public string Name { get; private set; }
        public string ID { get { return _owner.ID + " (" + Name + ")"; } }

        private HOOPSGraphicsProvider _graphicsProvider;
        private HOOPSGraphicsPoint _owner;
        private ShellKey _shellKey;
        /// <summary>
        /// Vertex index inside _shellKey. It is ulong.MaxValue while the handle is not in a shell.
        /// </summary>
        private ulong _ptIdx;

        // constructor/destructor

        public HOOPSGraphicsPointHandle(HOOPSGraphicsProvider graphicsProvider, HOOPSGraphicsPoint owner, string name)
        {
            _graphicsProvider = graphicsProvider;
            _owner = owner;
            Name = name;

            _ptIdx = ulong.MaxValue;
        }

        // public methods

        public void SetColor(System.Drawing.Color clr)
        {
            if (!IsPointInShell())
            {
                return;
            }
            RGBAColor hpsColor = clr.GetHPSColorRGBA();
            // Recolors only this point's vertex at _ptIdx and leaves the other points in the shell
            // unchanged.
            _shellKey.SetVertexRGBAColorsByRange(_ptIdx, new RGBAColor[] { hpsColor }, Shell.Component.Vertices);
        }

        public bool IsPointInShell()
        {
            // Whether the point is in a shell depends only on _shellKey; _ptIdx is not checked.
            return (_shellKey != null);
        }

        public void AddPointToShell(NVector pt, ShellKey shellKey)
        {
            // first add the point to the shell

            var iShellId = shellKey.GetInstanceIDSafe();
            // If the shell reports a zero instance ID, nothing is added and the handle stays out
            // of any shell.
            if (iShellId == IntPtr.Zero)
            {
                return;
            }

            lock (_graphicsProvider.LivePoints)
            {
                _shellKey = shellKey;
                // The new vertex goes at the end, so its index is the old point count. Example: a
                // shell with 3 points gives this point index 3.
                _ptIdx = shellKey.GetPointCount();
                HPS.Point[] pts = new HPS.Point[] { pt.GetHPSPoint() };
                _shellKey.EditPointsByInsertion(_ptIdx, pts).
                          CheckHPSObject();
                //
                // add entry to shell key-to-owner point pointing back to this point
                //
                object hgpObj;
                List<HOOPSGraphicsPoint> hgpList;
                // The first point added to a shell creates that shell's owner list.
                if (!_graphicsProvider.LivePoints.TryGetValue(iShellId, out hgpObj))
                { 
                    hgpList = new List<HOOPSGraphicsPoint>();
                    _graphicsProvider.LivePoints.Add(iShellId, hgpList);
                }
                else
                {
                    hgpList = hgpObj as List<HOOPSGraphicsPoint>;
                }
                // The owner is appended in step with the vertex, which keeps the list index equal
                // to the vertex index.
                hgpList.Add(_owner);

                //
                // add entry to shell key-to-handle mapping
                //
                lock (_graphicsProvider.LivePointHandles)
                {

                    // This lock is taken inside the LivePoints lock, in the same order as
                    // RemovePointFromShell uses.
                    List<HOOPSGraphicsPointHandle> hgphList;
                    if (!_graphicsProvider.LivePointHandles.TryGetValue(iShellId, out hgphList))
                    {
                        hgphList = new List<HOOPSGraphicsPointHandle>();
                        _graphicsProvider.LivePointHandles.Add(iShellId, hgphList);
                    }
                    hgphList.Add(this);
                }
            }
        }

        public void UpdatePointInShell(NVector pt)
        {
            if (!IsPointInShell())
            {
                return;
            }

            HPS.Point[] pts = new HPS.Point[] { pt.GetHPSPoint() };
            _shellKey.EditPointsByReplacement(_ptIdx, pts).
                        CheckHPSObject();
        }

        public void RemovePointFromShell(bool doCleanup)
        {
            if (!IsPointInShell())
            {
                return;
            }

            // Without cleanup the handle only drops its shell reference. The vertex and both map
            // entries stay in place and _ptIdx keeps its value.
            if (!doCleanup)
            {
                _shellKey = null;
                return;
            }


            var iShellId = _shellKey.GetInstanceIDSafe();
            if (iShellId == IntPtr.Zero)
            {
                return;
            }
            // Converted to int because List indexes by int.
            int iPtIdx = (int)_ptIdx;

            lock (_graphicsProvider.LivePoints)
            {
                _shellKey.EditPointsByDeletion(_ptIdx, 1);

                //
                // remove entry in shell key-to-owner point mapping
                //
                object hgpObj;
                if (_graphicsProvider.LivePoints.TryGetValue(iShellId, out hgpObj))
                {
                    var hgpList = hgpObj as List<HOOPSGraphicsPoint>;
                    // RemoveAt shifts every later owner down by one, keeping the owner list
                    // aligned with the vertices after the deletion.
                    hgpList.RemoveAt(iPtIdx);
                }

                //
                // remove entry in shell key-to-handle mapping
                //
                lock (_graphicsProvider.LivePointHandles)
                {
                    if (_graphicsProvider.LivePointHandles.TryGetValue(iShellId, out var hgphList))
                    {
                        hgphList.RemoveAt(iPtIdx);
                        // Handles after the removed one move down by one index to follow their
                        // vertices. Example: handles at 0, 1, 2, 3 with index 1 removed leave the
                        // old 2 and 3 at indices 1 and 2.
                        for (int i = iPtIdx; i < hgphList.Count(); ++i)
                        {
                            hgphList[i]._ptIdx -= 1;
                        }

                    }
                }
            }


            // The parent segment is taken before the shell may be deleted, so it can still be
            // checked afterward.
            var segKey = _shellKey.Up();

            // delete the shell if empty
            if (_shellKey.GetPointCount() == 0)
            {
                _shellKey.DeleteSafe();
                _shellKey.Dispose();

                lock (_graphicsProvider.LivePoints)
                {
                    // Once the shell is deleted its entries are dropped from both maps.
                    _graphicsProvider.LivePoints.Remove(iShellId);
                }
                lock (_graphicsProvider.LivePointHandles)
                {
                    _graphicsProvider.LivePointHandles.Remove(iShellId);
                }
            }

            // The segment is deleted if nothing is left in it. The handle then returns to the
            // not-in-shell state.
            _graphicsProvider.SegMgr.DeleteSegmentIfEmpty(segKey);
            _shellKey = null;
            _ptIdx = ulong.MaxValue;
        }

    } // class HOOPSGraphicsPointHandle

}
