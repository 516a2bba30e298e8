/*
 * Measurement holding a point cloud in two primitives: a Cloud of points and a BoundaryPoints set.
 * A new cloud creates both primitives, while a loaded one only reads its point count. Points and
 * BoundaryPoints return the stored points moved into absolute coordinates, and AddPoints and
 * AddBoundaryPoints append to the primitives and notify dependees. PointCount follows the size of
 * the Cloud and is saved in Convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Measurements;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Measurements
{
    [ContinuouslyIncreaseName]
    [TypeMapping(typeof(FennoVan.Core.Data.Measurements.PointCloud))]
    public class PointCloud : Measurement
    {
        private int _pointCount;

        internal PointCloud(IModelManager modelManager) : base(modelManager)
        {
            Color = Color.Purple;

            // The cloud primitive is created with its Type set to Point and is added before the
            // boundary primitive.
            var cloud = modelManager.Create<FennoVan.Backend.Model.Primitives.Cloud>();
            cloud.Type = PrimitiveType.Point;

            var boundaryPoints = modelManager.Create<FennoVan.Backend.Model.Primitives.BoundaryPoints>();

            Primitives.Add(cloud);
            Primitives.Add(boundaryPoints);
        }

        internal PointCloud(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            var dataItem = item as FennoVan.Core.Data.Measurements.PointCloud;

            if(dataItem == null)
                return;

            // No primitives are created here; only the point count is read from the data item.
            _pointCount = dataItem.PointCount;
        }

        public override string DefaultName => "Point Cloud";

        public List<Point> Points
        {
            get
            {
                var first = Primitives.FirstOrDefault(primitive => primitive is FennoVan.Backend.Model.Primitives.Cloud);

                // Only the first Cloud primitive counts; without one, an empty list is returned.
                if (!(first is FennoVan.Backend.Model.Primitives.Cloud cloud))
                    return new List<Point>();

                // Each stored point is multiplied by the cloud's AbsoluteTransform, and a new list
                // is built on every read.
                return cloud.Points.Select(point => cloud.AbsoluteTransform * point).ToList();
            }
        }

        public List<Point> BoundaryPoints
        {
            get
            {
                var first = Primitives.FirstOrDefault(primitive => primitive is FennoVan.Backend.Model.Primitives.BoundaryPoints);

                if (!(first is FennoVan.Backend.Model.Primitives.BoundaryPoints points))
                    return new List<Point>();

                return points.Points.Select(point => points.AbsoluteTransform * point).ToList();
            }
        }

        public int PointCount
        {
            get => _pointCount;

            // The setter is private, so PointCount changes only through AddPoints or an incoming
            // property change.
            private set => Set(ref _pointCount, value);
        }

        public void AddPoints(List<Point> points)
        {
            // An empty list returns at once, so no dependee notification is sent.
            if(points.Count == 0)
                return;

            var cloud = Primitives.OfType<FennoVan.Backend.Model.Primitives.Cloud>().FirstOrDefault();
            
            if (cloud != null)
            {
                cloud.AddPoints(points);
                // The count is read back from the cloud after adding: if AddPoints leaves the
                // cloud with 120 points, PointCount becomes 120.
                PointCount = cloud.Points.Count;
            }

            // Dependees are notified even when no Cloud primitive exists and nothing was added.
            DependencyManager.NotifyDependeesOnChange();
        }

        public void AddBoundaryPoints(List<Point> points)
        {
            if (points.Count == 0)
                return;

            var boundaryPoints = Primitives.OfType<FennoVan.Backend.Model.Primitives.BoundaryPoints>().FirstOrDefault();

            // Boundary points do not change PointCount.
            boundaryPoints?.AddPoints(points);

            DependencyManager.NotifyDependeesOnChange();
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Measurements.PointCloud;
            
            if (dataItem != null)
            {
                dataItem.PointCount = PointCount;
            }

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(PointCount):
                    _pointCount = (int)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
