/*
 * A primitive holding a thread-safe list of transforms plus a display size, mapped to the
 * data-layer PointGroup. The loading constructor wraps the item's list in a ThreadSafeList,
 * AddPoints appends and publishes the range, Convert hands the data item a plain List built by
 * ToList, and the property-changed hook rewraps an incoming List<Transform>.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Math;
using System.Collections.Generic;
using System.Linq;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.PointGroup))]
    public class PointGroup : Primitive
    {
        #region ctor
        internal PointGroup(IModelManager modelManager)
            : base(modelManager)
        {

        }

        internal PointGroup(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Primitives.PointGroup point))
                return;

            // Builds a ThreadSafeList from the data item's list instead of storing the data list
            // itself.
            _points = new ThreadSafeList<Transform>(point.Points);
            _size = point.Size;
        }
        #endregion

        #region properties
        public override string DefaultName => "PointGroup";

        private ThreadSafeList<Transform> _points = new ThreadSafeList<Transform>();
        public ThreadSafeList<Transform> Points { get => _points; set => Set(ref _points, value); }

        private double _size = 1f;
        public double Size { get => _size; set => Set(ref _size, value); }
        #endregion

        /// <summary>
        /// Despite the name, the entries are Transform values; they are appended before the range
        /// event is published.
        /// </summary>
        public void AddPoints(List<Transform> points)
        {
            Points.AddRange(points);
            ModelManager.Publish(new PointRangeAddedEvent(Id, nameof(Points), points, false));
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            // Always throws; point groups have no outline points.
            throw new System.NotSupportedException();
        }

        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Primitives.PointGroup pg)
            {
                // ToList creates a new List, so the data item gets a snapshot that later edits to
                // Points do not change.
                pg.Points = Points.ToList();
                pg.Size = (float)Size;
            }
            base.Convert(converter, item);
        }

        #region hooks
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // newValue must be castable to List<Transform>; it is wrapped in a new
                // ThreadSafeList, which replaces the old one without going through Set.
                case nameof(Points): _points = new ThreadSafeList<Transform>((List<Transform>)newValue); break;
                case nameof(Size): _size = (double)newValue; break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
