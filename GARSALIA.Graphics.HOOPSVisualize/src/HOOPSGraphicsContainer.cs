/*
 * Base for graphics entities backed by one HPS segment, SegKey. It gathers world-space shell
 * vertices by walking the segment tree through subsegments and includes. It computes bounding and
 * screen extent through a key path ending in the provider's base path, and it writes the entity
 * Frame into the segment's modelling matrix. InnerUpdate moves hidden entities under the
 * provider's hidden segment and back into the model. It also applies or removes highlight styles
 * only when the wanted Highlighted/Selected state differs from the one last applied. InnerRemove
 * unhighlights and deletes the segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Logging;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    abstract class HOOPSGraphicsContainer : HOOPSGraphicsEntity
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(HOOPSGraphicsContainer));

        #region Member vars.

        // required / used objects
        protected HPS.SegmentKey SegKey { get; set; }

        /// <summary>
        /// These flags record the highlight style last applied through the window's highlight
        /// control, so Highlight and Unhighlight are only called when the state changes.
        /// </summary>
        bool _wasHighlighted = false;
        bool _wasSelected = false;
        /// <summary>
        /// This is true while SegKey sits under the provider's hidden segment instead of the model
        /// key.
        /// </summary>
        bool _isInHiddenSeg = false;
        #endregion

        //============================================================================================
        public void SetBoundingExclusion(bool val)
        {
            // Returns quietly when there is no segment or HPS reports it as type None.
            if (SegKey == null || SegKey.Type() == HPS.Type.None) return;
            SegKey.GetBoundingControl().SetExclusion(val);
        }

        //============================================================================================
        private void FindShells(HPS.SegmentKey parentSeg, List<HPS.Key> curPath, List<HPS.ShellKey> results, List<HPS.KeyPath> resultPaths)
        {
            // curPath works as a stack. The segment is pushed here and popped at the end, so
            // during recursion it holds the chain from the root segment down to the current one.
            curPath.Add(((HPS.SegmentKey)parentSeg).CheckHPSObject());
            HPS.SearchResults sr;
            // The search covers only this segment itself. The code does the recursion by hand so
            // that it can build each shell's key path.
            parentSeg.Find(new HPS.Search.Type[3] { HPS.Search.Type.Shell, HPS.Search.Type.Segment, HPS.Search.Type.Include }, HPS.Search.Space.SegmentOnly, out sr);
            HPS.SearchResultsIterator resIt = sr.GetIterator();
            while (resIt.IsValid())
            {
                var foundKey = ((HPS.Key)resIt.GetItem()).CheckHPSObject();
                if (foundKey.Type() == HPS.Type.ShellKey)
                {
                    var foundShell = new HPS.ShellKey(foundKey);
                    results.Add(foundShell);
                    var kpKeyListArr = curPath.ToArray();
                    // The path is reversed because an HPS key path runs from the most local key to
                    // the root. For example, the chain [root, child] becomes [child, root], and
                    // the base path follows.
                    Array.Reverse(kpKeyListArr);
                    var kp = new HPS.KeyPath(kpKeyListArr);
                    kp.Append(_graphicsProvider.GetBaseKeyPath());
                    resultPaths.Add(kp);
                }
                else if (foundKey.Type() == HPS.Type.SegmentKey)
                {
                    var subSeg = new HPS.SegmentKey(foundKey);
                    FindShells(subSeg, curPath, results, resultPaths);
                }
                else if (foundKey.Type() == HPS.Type.IncludeKey)
                {
                    var incKey = new HPS.IncludeKey(foundKey);
                    // The include's target segment is pushed onto the path, not the include key
                    // itself.
                    FindShells(incKey.GetTarget(), curPath, results, resultPaths);
                }
                resIt.Next();
            }
            curPath.RemoveAt(curPath.Count - 1);
        }

        //============================================================================================
        public override List<NVector> GetEntityVertices()
        {
            var retList = new List<NVector>();

            List<HPS.Key> curPath = new List<HPS.Key>();
            List<HPS.ShellKey> foundShells = new List<HPS.ShellKey>();
            List<HPS.KeyPath> foundShellKeyPaths = new List<HPS.KeyPath>();
            // The two result lists run in parallel: index i in foundShellKeyPaths is the path for
            // foundShells[i].
            FindShells(this.SegKey, curPath, foundShells, foundShellKeyPaths);
            for (int i = 0; i < foundShells.Count; i++)
            {
                HPS.ShellKey shellKey = foundShells[i];
                HPS.KeyPath kp = foundShellKeyPaths[i];
                HPS.MatrixKit mk;
                // The net modelling matrix is the product of the matrices along the path. Applying
                // it to each shell point gives world positions.
                kp.ShowNetModellingMatrix(out mk);
                HPS.Point[] points;
                shellKey.ShowPoints(out points);

                foreach (var p in points)
                {
                    var transPt = mk.Transform(p);
                    retList.Add(transPt.GetNVector());
                }
            }
            return retList;
        }

        //============================================================================================
        public HOOPSGraphicsContainer(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
        }

        //============================================================================================
        protected virtual void UpdateSegmentAttributes()
        {
            var theMatrixControl = SegKey;
            // Frame is flattened to column-major order and narrowed to float, which is what
            // SetElements takes.
            var src = Frame.GetAsColMajorArray();
            var floatAry = src.Select(x => (float)x).ToArray();
            theMatrixControl.GetModellingMatrixControl().SetElements(floatAry);
        }

        //============================================================================================
        public override HPS.BoundingKit ComputeBoundingKit()
        {
            // With no segment, an empty kit is still passed through Validate, just like the
            // computed result below.
            if (SegKey == null) return ExtensionMethods.Validate(new HPS.BoundingKit(), "(container) null SegKey");
            bool oldVis = Visible; // so we can temporarily toggle visibility if needed
            // A hidden entity lives under the hidden segment. Making it visible and updating moves
            // it back into the model, so the key path through the base path matches its real
            // place. The previous state is restored afterwards.
            if (!oldVis)
            {
                this.Visible = true;
                this.InnerUpdate();
            }
            // The key path is SegKey followed by the provider's base path, with the most local key
            // first.
            var kp = new HPS.KeyPath(new HPS.Key[] { SegKey });
            kp.Append(_graphicsProvider.GetBaseKeyPath());
            HPS.BoundingKit bounding;
            kp.ShowNetBounding(out bounding);
            if (!oldVis)
            {
                this.Visible = false;
                this.InnerUpdate();
            }
            return ExtensionMethods.Validate(bounding, "(container) net bounding from keypath");
        }

        //============================================================================================
        public override HPS.Rectangle ComputeExtent()
        {
            if (SegKey == null)
            {
                return base.ComputeExtent();
            }
            bool oldVis = Visible; // so we can temporarily toggle visibility if needed
            if (!oldVis)
            {
                this.Visible = true;
                this.InnerUpdate();
            }
            HPS.Rectangle retVal;
            var kp = new HPS.KeyPath(new HPS.Key[] { SegKey });
            kp.Append(_graphicsProvider.GetBaseKeyPath());
            kp.ComputeExtent(out retVal);
            if (!oldVis)
            {
                this.Visible = false;
                this.InnerUpdate();
            }
            return retVal;
        }
        #region GraphicsEntity

        //============================================================================================
        protected virtual void UpdateHOKs(
            ref HPS.HighlightOptionsKit highlight,
            ref HPS.HighlightOptionsKit select,
            ref HPS.HighlightOptionsKit highlect)
        {
        }

        //============================================================================================
        internal override void InnerUpdate()
        {
            base.InnerUpdate();
            // Unset kits take the provider's defaults, and UpdateHOKs can then replace them. A
            // replacement sticks, because it is stored in the property.
            if (HighlightHOK == null) HighlightHOK = _graphicsProvider.HighlightHOK;
			if (SelectHOK == null) SelectHOK = _graphicsProvider.SelectHOK;
            if (HighlectHOK == null) HighlectHOK = _graphicsProvider.HighlectHOK;

            HPS.HighlightOptionsKit customHighlightHK = null;
            HPS.HighlightOptionsKit customSelectHK = null;
            HPS.HighlightOptionsKit customHighlectHK = null;
            // Subclasses override UpdateHOKs to supply custom kits. Any kit left null keeps its
            // current value.
            UpdateHOKs(ref customHighlightHK, ref customSelectHK, ref customHighlectHK);

            if (customHighlightHK != null) HighlightHOK = customHighlightHK;
            if (customSelectHK != null) SelectHOK = customSelectHK;
            if (customHighlectHK != null) HighlectHOK = customHighlectHK;

            HPS.HighlightControl hlControl = _graphicsProvider.WindowKey.GetHighlightControl();
            if (!Visible)
            {
                // make sure we're deeper in the heirarchy (so we don't gum up intersections)
                if (SegKey != null && !_isInHiddenSeg)
                {
                    HPS.SegmentKey hiddenSeg = null;
                    _graphicsProvider.SegMgr.GetHiddenSegment(out hiddenSeg);
                    SegKey.MoveTo(hiddenSeg);
                    _isInHiddenSeg = true;
                }

                // Hiding removes any highlight, so no highlight is left on the hidden segment.
                if (_wasHighlighted || _wasSelected)
                {
                    hlControl.Unhighlight(SegKey);
                    _wasHighlighted = false;
                    _wasSelected = false;
                }
                return;
            }

            // we need to be visible if we made it down here
            PushToScene();
            // On the way back into the model, the hidden segment is deleted if this move left it
            // empty.
            if (_isInHiddenSeg)
            {
                SegKey.MoveTo(_graphicsProvider.ModelKey);
                _isInHiddenSeg = false;
                HPS.SegmentKey hiddenSeg = null;
                _graphicsProvider.SegMgr.GetHiddenSegment(out hiddenSeg);
                _graphicsProvider.SegMgr.DeleteSegmentIfEmpty(hiddenSeg);
            }

            // Both states use HighlectHOK, Selected alone uses SelectHOK, Highlighted alone uses
            // HighlightHOK, and neither calls Unhighlight. Example: an entity that was only
            // selected and is now also highlighted has _wasHighlighted false, so it is highlighted
            // again with HighlectHOK.
            if (Highlighted && Selected)
            {
                if ((!_wasSelected || !_wasHighlighted) && SegKey != null)
                {
                    hlControl.Highlight(SegKey, HighlectHOK);
                    _wasSelected = true;
                    _wasHighlighted = true;
                }
            }
            else if (Selected)
            {
                if ((!_wasSelected || _wasHighlighted) && SegKey != null)
                {
                    hlControl.Highlight(SegKey, SelectHOK);
                    _wasSelected = true;
                    _wasHighlighted = false;
                }
            }
            else if (Highlighted)
            {
                if (!_wasHighlighted || _wasSelected)
                {
                    hlControl.Highlight(SegKey, HighlightHOK);
                    _wasHighlighted = true;
                    _wasSelected = false;
                }
            }
            else if (_wasHighlighted || _wasSelected)
            {
                hlControl.Unhighlight(SegKey);
                _wasHighlighted = false;
                _wasSelected = false;
            }
        }

        //============================================================================================
        internal override void InnerRemove(bool doCleanup)
        {
            // With doCleanup false, the segment is only forgotten, not unhighlighted or deleted.
            // The flags are reset in both cases.
            base.InnerRemove(doCleanup);
            if (SegKey != null) 
            {
                if (doCleanup && SegKey.Type() != HPS.Type.None)
                {
                    if (_wasHighlighted || _wasSelected)
                    {
                        _graphicsProvider.WindowKey.GetHighlightControl().Unhighlight(SegKey);
                    }
                    // Deletion goes through SegMgr, not directly through the key.
                    _graphicsProvider.SegMgr.DeleteSegment(SegKey);
                }
                SegKey = null; 
            }
            _wasHighlighted = false;
            _wasSelected = false;
            _isInHiddenSeg = false;
        }
        #endregion // GraphicsEntity
    }
}
