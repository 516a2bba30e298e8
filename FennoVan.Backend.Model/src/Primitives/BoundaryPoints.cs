/*
 * A primitive holding a list of points and a display size, mapped to the data-layer
 * BoundaryPoints. It is loaded from a data item, extended through AddPoints, which also publishes
 * the added range, and written back by Convert. Outline points are not supported, and visitors are
 * dispatched through Accept.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System.Collections.Generic;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.BoundaryPoints))]
    public class BoundaryPoints : Primitive
    {
        #region ctor
        internal BoundaryPoints(IModelManager modelManager)
            : base(modelManager)
        {
            // Only freshly created instances get the orange colour; the loading constructor leaves
            // colour to the base class.
            Color = Color.Orange;
        }

        internal BoundaryPoints(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Primitives.BoundaryPoints point))
                return;

            // Assigns the data item's list reference, so model and data item share one List
            // instance rather than a copy.
            _points = point.Points;
            _size = point.Size;
        }
        #endregion

        #region properties
        public override string DefaultName => "BoundaryPoints";

        private List<Point> _points = new List<Point>();
        public List<Point> Points { get => _points; set => Set(ref _points, value); }

        /// <summary>
        /// The float literal 5f widens to the double 5.0.
        /// </summary>
        private double _size = 5f;
        public double Size { get => _size; set => Set(ref _size, value); }
        #endregion

        /// <summary>
        /// Appends to the current list first and then publishes an event carrying only the new
        /// points, so listeners get the delta rather than the whole list.
        /// </summary>
        public void AddPoints(List<Point> points)
        {
            Points.AddRange(points);
            ModelManager.Publish(new PointRangeAddedEvent(Id, nameof(Points), points, false));
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            // Callers must not ask this primitive for outline points; the call always throws.
            throw new System.NotSupportedException();
        }

        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Primitives.BoundaryPoints bp)
            {
                bp.Points = Points;
                // Size is narrowed to float, so a value such as 0.1 loses precision in the data
                // item.
                bp.Size = (float)Size;
            }
            base.Convert(converter, item);
        }

        #region hooks
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // Both cases write the backing fields directly, skipping Set; newValue must be a
                // List<Point> or a boxed double respectively, or the cast throws.
                case nameof(Points): _points = (List<Point>)newValue; break;
                case nameof(Size): _size = (double)newValue; break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
