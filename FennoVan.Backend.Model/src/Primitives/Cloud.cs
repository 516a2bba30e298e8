/*
 * A point-cloud primitive with a point list and a display size, mapped to the data-layer Cloud and
 * implementing IPointModel. The loading constructor takes the list and size from a data item,
 * AddPoints appends a range and publishes it, Convert writes both values back, and Accept
 * dispatches to the visitor's Cloud overload.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using System.Collections.Generic;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.Cloud))]
    public class Cloud : Primitive, IPointModel
    {
        #region ctor
        internal Cloud(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal Cloud(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Primitives.Cloud point))
                return;

            // Takes over the data item's list reference, so both objects share the same List
            // instance.
            _points = point.Points;
            _size = point.Size;
        }
        #endregion

        #region properties
        public override string DefaultName => "Cloud";

        private List<Point> _points = new List<Point>();
        public List<Point> Points { get => _points; set => Set(ref _points, value); }

        /// <summary>
        /// Defaults to 1.0, smaller than the 5.0 BoundaryPoints starts with.
        /// </summary>
        private double _size = 1f;
        public double Size { get => _size; set => Set(ref _size, value); }
        #endregion

        public void AddPoints(List<Point> points)
        {
            // The list is extended before the event is published, so a listener reading Points
            // already sees the added points.
            Points.AddRange(points);
            ModelManager.Publish(new PointRangeAddedEvent(Id, nameof(Points), points, false));
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            // Always throws; a cloud offers no outline points.
            throw new System.NotSupportedException();
        }

        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Primitives.Cloud p)
            {
                p.Points = Points;
                // Narrowing to float may drop precision from the double size.
                p.Size = (float)Size;
            }
            base.Convert(converter, item);
        }

        #region hooks
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // Hook writes bypass Set; a newValue of the wrong type makes the cast throw.
                case nameof(Points): _points = (List<Point>)newValue; break;
                case nameof(Size): _size = (double)newValue; break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
