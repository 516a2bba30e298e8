/*
 * An axis-aligned 3D box kept as Min and Max corners and grown one point at a time. A new or reset
 * box has Min at double.MaxValue and Max at double.MinValue, so the first added point becomes both
 * corners. Grow, Map and merging leave empty boxes alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>An axis-aligned box; a new box is empty until a point is added.</summary>
    [Serializable]
    public class BoundingBox
    {
        public NVector Min = new NVector(double.MaxValue, double.MaxValue, double.MaxValue);
        public NVector Max = new NVector(double.MinValue, double.MinValue, double.MinValue);

        public BoundingBox() { }

        /// <summary>
        /// Both points go through ExpandToIncludePoint, so corners given in either order still make
        /// a valid box; (2,0,0) and (0,1,1) give Min (0,0,0) and Max (2,1,1).
        /// </summary>
        public BoundingBox(NVector min, NVector max)
        {
            ExpandToIncludePoint(min);
            ExpandToIncludePoint(max);
        }

        public BoundingBox(BoundingBox b)
        {
            Min = new NVector(b.Min);
            Max = new NVector(b.Max);
        }

        /// <summary>Empties the box (min at +max double, max at -max double) so points can be added.</summary>
        public void SetMinHighAndMaxLow()
        {
            Min = new NVector(double.MaxValue, double.MaxValue, double.MaxValue);
            Max = new NVector(double.MinValue, double.MinValue, double.MinValue);
        }

        /// <summary>
        /// A single added point gives a zero-size box, which is not empty.
        /// </summary>
        public bool IsEmpty() => Min.x > Max.x || Min.y > Max.y || Min.z > Max.z;

        public void ExpandToIncludePoint(NVector p)
        {
            Min.Set(System.Math.Min(Min.x, p.x), System.Math.Min(Min.y, p.y), System.Math.Min(Min.z, p.z));
            Max.Set(System.Math.Max(Max.x, p.x), System.Math.Max(Max.y, p.y), System.Math.Max(Max.z, p.z));
        }

        public void ExpandToIncludeBoundingBox(BoundingBox b)
        {
            // Skipping an empty box keeps its extreme sentinel values out of this one.
            if (b == null || b.IsEmpty())
                return;
            ExpandToIncludePoint(b.Min);
            ExpandToIncludePoint(b.Max);
        }

        /// <summary>Moves each face outward by the matching component of d.</summary>
        public void Grow(NVector d)
        {
            if (IsEmpty())
                return;
            Min.Subtract(d);
            Max.Add(d);
        }

        public bool IsPointInBox(NVector p)
        {
            return p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y && p.z >= Min.z && p.z <= Max.z;
        }

        public NVector GetSize() => IsEmpty() ? new NVector() : Max - Min;
        public NVector GetCenter() => (Min + Max) * 0.5;

        public double GetLargestDimension()
        {
            NVector s = GetSize();
            return System.Math.Max(s.x, System.Math.Max(s.y, s.z));
        }

        public IEnumerable<NVector> GetCorners()
        {
            // Bit 0 of i picks the x side, bit 1 picks y and bit 2 picks z; i = 5 (binary 101)
            // gives (Max.x, Min.y, Max.z).
            for (int i = 0; i < 8; i++)
                yield return new NVector((i & 1) == 0 ? Min.x : Max.x, (i & 2) == 0 ? Min.y : Max.y, (i & 4) == 0 ? Min.z : Max.z);
        }

        /// <summary>Replaces this box by the axis-aligned box around its eight corners mapped by t; returns this.</summary>
        public BoundingBox Map(NTransform t)
        {
            if (IsEmpty())
                return this;
            // The corners are listed first because GetCorners reads Min and Max lazily, and the
            // reset below would otherwise hand it the emptied box.
            var corners = GetCorners().Select(c => t * c).ToList();
            SetMinHighAndMaxLow();
            foreach (var c in corners)
                ExpandToIncludePoint(c);
            return this;
        }
    }
}
