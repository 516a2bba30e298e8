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

    using CoreItem = FennoVan.Core.Data.Item;
    using CoreLine = FennoVan.Core.Data.Primitives.Line;
    using VisibilityStyle = FennoVan.Core.Data.VisibilityStyle;

    /// <summary>
    /// Represents a line in <see cref="IAxisModel"/>.
    /// </summary>
    /// <remarks>
    /// The line defines the z-axis.
    /// </remarks>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CoreLine))]
    public class Line : Primitive, IAxisModel
    {
        /// <summary>
        /// Field for <see cref="Length"/>.
        /// </summary>
        private double _length = 300;

        /// <summary>
        /// Initializes a new instance of the <see cref="Line"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        internal Line(IModelManager modelManager)
            : base(modelManager)
        {
            this.VisibilityStyle = VisibilityStyle.DetailedWithDimensionsAndRenderedAnnotation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Line"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep dataId the same <see cref="CoreItem.DataId"/>].</param>
        internal Line(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            var coreItem = item as CoreLine;
            if (coreItem != null)
            {
                this._length = coreItem.Length;
            }
        }

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Line";

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <remarks>
        /// To be used during transformation stage.
        /// </remarks>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public override GeometryType GeometryType => GeometryType.Line;

        /// <summary>
        /// Gets or sets the length of the line.
        /// </summary>
        /// <value>
        /// Length of the line.
        /// </value>
        public double Length
        {
            get => this._length;

            // Zero is allowed here, unlike the other sizes; a zero-length line has both outline
            // points at the origin.
            set => this.Set(ref this._length, value, value >= 0, nameof(this.Length));
        }

        /// <inheritdoc />
        public override void Reverse()
        {
            // Half a turn about X turns the line's Z axis into -Z.
            var transform = Transform.CreateFromEulerXyz(System.Math.PI, 0, 0);

            // Transform origin including the flip offset caused by length 
            transform.Origin -= transform.Ez * Length;

            // Reverse the line at origin 
            Transform = Transform * transform;
        }

        /// <inheritdoc />
        public override List<Point> GetRelativeOutlinePoints()
        {
            // The line runs from its origin along local +Z for Length units.
            return new List<Point>
                       {
                           Point.Zero,
                           new Point(0, 0, Length),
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
            var dataItem = item as CoreLine;
            if (dataItem != null)
            {
                dataItem.Length = this.Length;
            }

            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.Length):
                    // Length changes received here do not notify feature dependees, unlike the
                    // sized primitives.
                    this._length = (double)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
