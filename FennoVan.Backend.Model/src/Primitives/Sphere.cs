namespace FennoVan.Backend.Model.Primitives
{
    using System.Linq;
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Features;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;

    using CoreItem = FennoVan.Core.Data.Item;
    using CoreSphere = FennoVan.Core.Data.Primitives.Sphere;
    using VisibilityStyle = FennoVan.Core.Data.VisibilityStyle;

    /// <summary>
    /// Represents a sphere in <see cref="IModel"/>.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CoreSphere))]
    public class Sphere : Primitive, IPointModel
    {
        /// <summary>
        /// Field for <see cref="Radius"/>.
        /// </summary>
        private double _radius = 100;

        /// <summary>
        /// Initializes a new instance of the <see cref="Sphere"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        internal Sphere(IModelManager modelManager)
            : base(modelManager)
        {
            // Spheres use the basic style rather than the detailed one used by the other sized
            // primitives.
            this.VisibilityStyle = VisibilityStyle.Basic;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sphere"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep dataId the same <see cref="CoreItem.DataId"/>].</param>
        internal Sphere(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            var coreItem = item as CoreSphere;
            if (coreItem != null)
            {
                this._radius = coreItem.Radius;
            }
        }

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Sphere";

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <remarks>
        /// To be used during transformation stage.
        /// </remarks>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public override GeometryType GeometryType => GeometryType.Sphere;

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        /// <value>
        /// The radius.
        /// </value>
        public double Radius
        {
            get => this._radius;

            set => this.SetAndNotifyFeatureDependees(ref this._radius, value, value > 0, nameof(this.Radius));
        }

        /// <inheritdoc />
        public override System.Collections.Generic.List<Point> GetRelativeOutlinePoints()
        {
            var r = this.Radius;
            const int NumSegmentationsPerRow = 24;
            const int NumRows = 16;

            // Each row holds 25 points because the last one repeats the first longitude to close
            // the ring; 2 extra slots hold the poles, 16 × 25 + 2 = 402 points.
            var points =
                new Point[(NumSegmentationsPerRow + 1) * NumRows + 2];

            points[0] = Point.UnitZ * r; // This is the upper-most vertex

            // Now generate all the vertices
            for (var p = 0; p < NumRows; ++p)
            {
                // Rows exclude the poles: the angle runs from π/17 to 16π/17.
                var lattitude = System.Math.PI * (p + 1) / (NumRows + 1);
                var sinPhi = BfMath.Sin(lattitude);
                var cosPhi = BfMath.Cos(lattitude);
                for (var q = 0; q <= NumSegmentationsPerRow; ++q)
                {
                    // The last index maps back to longitude 0 so that the seam point matches the
                    // first point exactly.
                    var longitude = (2 * System.Math.PI) * (q == NumSegmentationsPerRow ? 0 : q) / NumSegmentationsPerRow;
                    var sinTheta = BfMath.Sin(longitude);
                    var cosTheta = BfMath.Cos(longitude);

                    // The polar axis here is Y (cosPhi), while the pole points are set on Z.
                    points[q + (p * (NumSegmentationsPerRow + 1)) + 1] = new Point(sinPhi * cosTheta, cosPhi, sinPhi * sinTheta) * r;
                }
            }

            points[points.Length - 1] = Point.UnitZ * -r; // End point

            return points.ToList();
        }

        /// <inheritdoc />
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        /// <inheritdoc />
        internal override void Convert(ModelToDataConverter converter, CoreItem item)
        {
            var dataItem = item as CoreSphere;
            if (dataItem != null)
            {
                dataItem.Radius = this.Radius;
            }

            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.Radius): 
                    this._radius = (double)newValue; 
                    this.NotifyFeatureDependees(); 
                    break; 
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
