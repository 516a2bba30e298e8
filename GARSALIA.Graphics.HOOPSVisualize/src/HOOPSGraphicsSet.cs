/*
 * Groups child entities and handles them as one. Bounding, extent and vertices are built by
 * combining the children's results. An update copies the set's visibility, highlight, selection
 * and hit-testing state and its alpha onto each child, then runs the child's InnerUpdate. The
 * provider's Active check and the default highlight kits therefore come only from the set's own
 * Update path. Removal removes every child and then empties the list.
 */
using GARSALIA.Core;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// simple collection wrapper of many graphics entities
    /// </summary>
    internal class HOOPSGraphicsSet : HOOPSGraphicsEntity
    {
        /// <summary>
        /// Child entities that the set forwards state and queries to; InnerRemove empties it, so a
        /// removed set no longer refers to its former children.
        /// </summary>
        protected List<HOOPSGraphicsEntity> _entities;
        
        /// <summary>
        /// instantiatie a new graphics set class
        /// </summary>
        /// <param name="graphicsProvider"></param>
        public HOOPSGraphicsSet(HOOPSGraphicsProvider graphicsProvider): base(graphicsProvider)
        {
            _entities = new List<HOOPSGraphicsEntity>();
        }

        /// <summary>
        /// An empty string means the set's previous and current tags always match after the first
        /// update, so the base InnerUpdate never removes the set for a tag change; each child
        /// compares its own tags.
        /// </summary>
        public override string GetSegmentGroupTags()
        {
            // set entities update all of their constituent entities
            return "";
        }

        /// <summary>
        /// computes the bounding kit of the graphics entity
        /// </summary>
        /// <returns></returns>
        public override HPS.BoundingKit ComputeBoundingKit()
        {
            // With no children the result matches the base default, an empty validated kit.
            if (_entities.Count == 0)
                return new HPS.BoundingKit().Validate("(set) no entities");

            HPS.BoundingKit bk = null;
            foreach (var hgEnt in _entities)
            {
                var boundingFromEnt = hgEnt.ComputeBoundingKit().Validate("(set) individual entity bounding");
                // A child whose validated bounding is null adds nothing; if every child is null,
                // bk stays null and null is returned.
                if (boundingFromEnt == null)
                    continue;

                if (bk == null)
                    bk = boundingFromEnt;
                else
                {
                    // Merges the running cuboid with this child's cuboid and writes it back, e.g.
                    // x ranges 0..1 and 2..3 merge to 0..3.
                    bk.ShowVolume(out var bkS, out var bkC);
                    boundingFromEnt.ShowVolume(out var bkfeS, out var bkfeC);

                    bkC.Merge(bkfeC);
                    bk.SetVolume(bkC);
                    bk = bk.Validate("(set) merged bounding");
                }
            }
            return bk;
        }

        /// <summary>
        /// computes the extent of the graphics entity
        /// </summary>
        /// <returns></returns>
        public override HPS.Rectangle ComputeExtent()
        {
            if (!_entities.HasElements())
                return base.ComputeExtent();

            // The first child's rectangle seeds the result and later ones are unioned in, e.g. x
            // ranges -1..0 and 0..0.5 give -1..0.5.
            HPS.Rectangle? extent = null;
            foreach (var hgEnt in _entities)
            {
                var extentFromEnt = hgEnt.ComputeExtent();
                if (extent == null)
                    extent = extentFromEnt;
                else
                    extent = extent.GetValueOrDefault().Union(extentFromEnt);
            }
            return extent.GetValueOrDefault();
        }

        /// <summary>
        /// Concatenates the children's vertices in list order without removing duplicates.
        /// </summary>
        public override List<NVector> GetEntityVertices()
        {
            var entityVertices = new List<NVector>();
            foreach (var hgEnt in _entities)
            {
                var entEntityVertices = hgEnt.GetEntityVertices();
                entityVertices.AddRange(entEntityVertices);
            }

            return entityVertices;
        }

        internal override void InnerUpdate()
        {
            base.InnerUpdate();

            foreach (var hgEnt in _entities)
            {
                // set our state to the entity state
                hgEnt.Visible = Visible;
                hgEnt.Highlighted = Highlighted;
                hgEnt.Selected = Selected;
                hgEnt.HitTestable = HitTestable;
                // combine the entity color's alpha with this set's alpha (ignore the RGB of parent entity)
                hgEnt.DisplayColor = Color.FromArgb(DisplayColor.A, hgEnt.DisplayColor);

                // InnerUpdate is called directly, so the child does its own tag comparison and
                // scene push but skips the Active check in Update.
                hgEnt.InnerUpdate();
            }
        }

        internal override void InnerRemove(bool doCleanup)
        {
            base.InnerRemove(doCleanup);

            foreach (var hgEnt in _entities)
            {
                hgEnt.InnerRemove(doCleanup);
            }

            // After clearing, a later Update has no children to recreate.
            _entities.Clear();
        }
    }
}
