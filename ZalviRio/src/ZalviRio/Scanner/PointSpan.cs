namespace ZalviRio.Scanner
{
    using System;
    using ZalviRio.Point;

    /// <summary>
    /// A run of native points seen as MGPointT values; reads and writes go to the native storage.
    /// Valid while the native owner (e.g. the stripe) lives.
    /// </summary>
    internal sealed unsafe class PointSpan : IMSpan<MGPointT<double>>
    {
        private readonly GPointDouble* points;
        private readonly ulong length;

        public PointSpan(GPointDouble* points, ulong length)
        {
            this.points = points;
            this.length = points == null ? 0 : length;
        }

        public MGPointT<double> this[MULongIndex index]
        {
            get
            {
                GPointDouble* p = At(index);
                return new MGPointT<double>(p->x, p->y, p->z);
            }
            set
            {
                GPointDouble* p = At(index);
                p->x = value.X;
                p->y = value.Y;
                p->z = value.Z;
            }
        }

        private GPointDouble* At(ulong index)
        {
            if (index >= length)
            {
                throw new IndexOutOfRangeException();
            }
            return points + index;
        }
    }
}
