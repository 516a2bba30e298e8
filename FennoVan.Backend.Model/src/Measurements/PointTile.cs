/*
 * Model class for a tile measurement whose points live in a point-type Cloud primitive. A newly
 * created tile colors itself purple and adds one such cloud, while a tile converted from data
 * takes only the stored point count. AddPoints appends to the first primitive when it is a Cloud
 * and refreshes PointCount, and Points reads the points back in absolute coordinates. Convert and
 * OnPropertyChanged carry PointCount to and from the data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Measurements;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Cloud = FennoVan.Backend.Model.Primitives.Cloud;


namespace FennoVan.Backend.Model.Measurements
{
    [ContinuouslyIncreaseName]
    [TypeMapping(typeof(FennoVan.Core.Data.Measurements.PointTile))]
    public class PointTile : Measurement
    {
        private int _pointCount;

        internal PointTile(FennoVan.Backend.Model.Interfaces.IModelManager modelManager):base(modelManager)
        {
            Color = Color = Color.Purple;
            var cloud = modelManager.Create<Cloud>();
            cloud.Type = PrimitiveType.Point;
            this.Primitives.Add(cloud);
        }
        internal PointTile(FennoVan.Backend.Model.Interfaces.IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager,converter, item,keepDataId)
        {
            if (item is FennoVan.Core.Data.Measurements.PointTile pointTile)
            {
                _pointCount = pointTile.PointCount;
            }
        }

        public override string DefaultName => "Tile";

        public List<Point> Points
        {
            get
            {
                // Uses the first Cloud among the primitives and returns an empty list when there
                // is none.
                var prim = Primitives.FirstOrDefault(primitive => primitive is Cloud);
                if (prim is Cloud cloud)
                {
                    // Each point is multiplied by the cloud's AbsoluteTransform, so the result is
                    // in absolute coordinates, built as a new list on every read.
                    return cloud.Points.Select(point => cloud.AbsoluteTransform * point).ToList();
                }
                return new List<Point>();
            }
        }

        public int PointCount
        {
            get => _pointCount;
            // Only AddPoints uses this setter; OnPropertyChanged writes the field directly.
            private set => Set(ref _pointCount, value);
        }
        public void AddPoints(List<Point> points)
        {
            // If the first primitive is not a Cloud, no points are added and PointCount stays as
            // it was, but dependees are still notified.
            if(Primitives.FirstOrDefault() is Cloud cloud)
            {
                cloud.AddPoints(points);
                // PointCount is the cloud's total after the append, not the number just added: 10
                // existing points plus 5 new gives 15.
                PointCount = cloud.Points.Count;
            }
            DependencyManager.NotifyDependeesOnChange();
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Measurements.PointTile pointTile)
            {
                pointTile.PointCount = PointCount;
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(PointCount):
                    // The cast throws InvalidCastException unless newValue is a boxed int.
                    _pointCount = (int)newValue;
                    break;
                default:
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
