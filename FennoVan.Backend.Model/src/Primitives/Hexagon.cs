namespace FennoVan.Backend.Model.Primitives
{
    using System.Collections.Generic;
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Features;
    using FennoVan.Core.Data.Primitives;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;

    using CoreHexagon = FennoVan.Core.Data.Primitives.Hexagon;
    using CoreItem = FennoVan.Core.Data.Item;
    using VisibilityStyle = FennoVan.Core.Data.VisibilityStyle;

    /// <summary>
    /// Represents a hexagon in <see cref="IPlanarModel"/>.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CoreHexagon))]
    public class Hexagon : Primitive, IPlanarModel, IAxisModel, IPointModel
    {
        /// <summary>
        /// Field for <see cref="SideLength"/>.
        /// </summary>
        private double _sideLength = 50;

        /// <summary>
        /// Initializes a new instance of the <see cref="Hexagon"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        internal Hexagon(IModelManager modelManager)
            : base(modelManager)
        {
            this.VisibilityStyle = VisibilityStyle.DetailedWithDimensionsAndRenderedAnnotation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Hexagon"/> class.
        /// </summary>
        /// <param name="modelManager">The model manager.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep data identifier].</param>
        internal Hexagon(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Loading from a data item that is not a core hexagon keeps the default side length of
            // 50.
            var coreItem = item as CoreHexagon;
            if (coreItem != null)
            {
                this._sideLength = coreItem.SideLength;
            }
        }

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Hexagon";

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <remarks>
        /// To be used during transformation stage.
        /// </remarks>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public override GeometryType GeometryType => GeometryType.Hexagon;

        /// <summary>
        /// Gets a value indicating whether this instance is a 2d feature.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a 2d feature; otherwise, <c>false</c>.
        /// </value>
        public override bool Is2DFeature => true;

        /// <summary>
        /// Gets or sets the side length.
        /// </summary>
        /// <value>
        /// The side length.
        /// </value>
        public double SideLength
        {
            get => this._sideLength;

            // Zero or negative lengths are ignored, as is a value equal to the current one; only
            // an accepted change is published and notifies dependees.
            set => this.SetAndNotifyFeatureDependees(ref this._sideLength, value, value > 0, nameof(this.SideLength));
        }

        /// <summary>
        /// Gets the radius.
        /// </summary>
        /// <value>
        /// The radius.
        /// </value>
        public double Radius => this._sideLength;

        /// <inheritdoc />
        public override List<Point> GetRelativeOutlinePoints()
        {
            // Vertices lie on a circle of radius SideLength in the XY plane, starting on +X and
            // going counter-clockwise.
            double sideLength = this.SideLength;
            float halfSide = (float)sideLength / 2;
            // One sixth of a full turn is 60 degrees, so d30 is half a side; d30 + halfSide equals
            // the side length, e.g. 50 gives x = 25 + 25 = 50.
            float d30 = (float)(BfMath.Cos((1d / 6d) * (360d * (System.Math.PI / 180d))) * sideLength);
            // Height of the top and bottom edges above the centre; for side 50 it is about 43.3.
            float d60 = (float)((BfMath.Sqrt(3) / 2) * sideLength);
            return new List<Point>
                {
                    new Point(d30 + halfSide, 0, 0), new Point(halfSide, d60, 0),
                    new Point(-halfSide, d60, 0), new Point(-d30 - halfSide, 0, 0),
                    new Point(-halfSide, -d60, 0), new Point(halfSide, -d60, 0),
                };
        }

        /// <inheritdoc />
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        /// <inheritdoc />
        internal override void Convert(ModelToDataConverter converter, CoreItem item)
        {
            var dataItem = item as CoreHexagon;
            if (dataItem != null)
            {
                dataItem.SideLength = this.SideLength;
            }

            // Base conversion runs last, so shared primitive fields are written after the
            // hexagon's own data.
            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.SideLength):
                    // Remote changes write the field directly, bypassing the positive-length
                    // check, and the cast assumes the new value is boxed as a double.
                    this._sideLength = (double)newValue;
                    this.NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
