namespace FennoVan.Backend.Model.Primitives
{
    using System.Collections.Generic;
    using System.Linq;
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Features;
    using FennoVan.Core.Data.Primitives;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;

    using CoreItem = FennoVan.Core.Data.Item;
    using CorePlane = FennoVan.Core.Data.Primitives.Plane;
    using VisibilityStyle = FennoVan.Core.Data.VisibilityStyle;

    /// <summary>
    /// Represents a plane in <see cref="IPlanarModel"/>.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CorePlane))]
    public class Plane : Primitive, IPlanarModel, IAxisModel
    {
        /// <summary>
        /// Field for <see cref="Points"/>.
        /// </summary>
        private List<Point> _points = new List<Point>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Plane"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        internal Plane(IModelManager modelManager)
            : base(modelManager)
        {
            this.VisibilityStyle = VisibilityStyle.DetailedWithDimensionsAndRenderedAnnotation;
            // Default outline is a 200 by 200 square centred on the origin, listed
            // counter-clockwise.
            this._points = new List<Point>
                               {
                                   new Point(100, -100, 0), new Point(100, 100, 0),
                                   new Point(-100, 100, 0), new Point(-100, -100, 0),
                               };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plane"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep dataId the same <see cref="Core.Data.Item.DataId"/>].</param>
        internal Plane(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            var coreItem = item as CorePlane;
            if (coreItem != null)
            {
                // A data item with no point list yields an empty plane rather than a null list.
                this._points = coreItem.Points ?? new List<Point>();
            }
        }

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Plane";

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <remarks>
        /// To be used during transformation stage.
        /// </remarks>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public override GeometryType GeometryType => GeometryType.Plane;

        /// <summary>
        /// Gets a value indicating whether this instance is a 2d feature.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a 2d feature; otherwise, <c>false</c>.
        /// </value>
        public override bool Is2DFeature => true;

        /// <summary>
        /// Gets the d.
        /// </summary>
        /// <value>
        /// The d.
        /// </value>
        public double D => Point.Zero.SignedDistanceToPlane(this.AbsoluteNormal, this.AbsoluteOrigin);

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        public List<Point> Points
        {
            get => this._points;

            set => this.Set(ref this._points, value, nameof(this.Points));
        }

        /// <inheritdoc />
        public override void Reverse()
        {
            var transform = Transform.CreateFromEulerXyz(System.Math.PI, 0, 0);

            // Mirror plane points in Y axis
            var points = this.Points.Select(point => new Point(point)).ToList();
            foreach (var point in points)
            {
                // Each point is a copy, so the old list and the data item sharing it keep their
                // points.
                point.Y = -point.Y;
            }

            this.Points = points;

            // Reverse the plane at origin
            Transform = Transform * transform;
        }

        /// <inheritdoc />
        public override List<Point> GetRelativeOutlinePoints()
        {
            // Returns a copy so that callers cannot change the stored outline.
            return this.Points.ToList();
        }

        /// <inheritdoc />
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        /// <inheritdoc />
        internal override void Convert(ModelToDataConverter converter, CoreItem item)
        {
            var dataItem = item as CorePlane;
            if (dataItem != null)
            {
                // The stored list itself is handed to the data item, not a copy.
                dataItem.Points = this.Points;
            }

            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.Points):
                    this._points = (List<Point>)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
