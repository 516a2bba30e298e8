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
    using CoreSlot = FennoVan.Core.Data.Primitives.Slot;
    using VisibilityStyle = FennoVan.Core.Data.VisibilityStyle;

    /// <summary>
    /// Represents a slot in <see cref="IPlanarModel"/>.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CoreSlot))]
    public class Slot : Primitive, IPlanarModel, IAxisModel, IPointModel
    {
        /// <summary>
        /// Field for <see cref="CornerRadius"/>.
        /// </summary>
        private double _cornerRadius = 15;

        /// <summary>
        /// Field for <see cref="Width"/>.
        /// </summary>
        private double _width = 30;

        /// <summary>
        /// Field for <see cref="Length"/>.
        /// </summary>
        private double _length = 100;

        /// <summary>
        /// Field for <see cref="SlotType"/>.
        /// </summary>
        private SlotType _slotType = SlotType.Outer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Slot"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        internal Slot(IModelManager modelManager)
            : base(modelManager)
        {
            this.VisibilityStyle = VisibilityStyle.DetailedWithDimensionsAndRenderedAnnotation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Slot"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep dataId the same <see cref="Core.Data.Item.DataId"/>].</param>
        internal Slot(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            var coreItem = item as CoreSlot;
            if (coreItem != null)
            {
                this._width = coreItem.Width;
                this._length = coreItem.Length;
                this._cornerRadius = coreItem.CornerRadius;
                this._slotType = coreItem.SlotType;
            }
        }

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Slot";

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <remarks>
        /// To be used during transformation stage.
        /// </remarks>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public override GeometryType GeometryType => GeometryType.Slot;

        /// <summary>
        /// Gets a value indicating whether this instance is a 2d feature.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a 2d feature; otherwise, <c>false</c>.
        /// </value>
        public override bool Is2DFeature => true;

        /// <summary>
        /// Gets or sets the corner radius.
        /// </summary>
        /// <value>
        /// The corner radius.
        /// </value>
        public double CornerRadius
        {
            get => this._cornerRadius;

            // Corner radius has no range check, unlike width and length.
            set => this.SetAndNotifyFeatureDependees(ref this._cornerRadius, value, nameof(this.CornerRadius));
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public double Width
        {
            get => this._width;

            // Width and length have to be positive; other values are ignored.
            set => this.SetAndNotifyFeatureDependees(ref this._width, value, value > 0 ,nameof(this.Width));
        }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public double Length
        {
            get => this._length;

            set => this.SetAndNotifyFeatureDependees(ref this._length, value, value > 0, nameof(this.Length));
        }

        public SlotType SlotType
        {
            get => this._slotType;
            set => this.SetAndNotifyFeatureDependees(ref this._slotType, value, nameof(this.SlotType));
        }

        /// <inheritdoc />
        public override List<Point> GetRelativeOutlinePoints()
        {
            // Fot the straight line slot, the end is no cut into two arcs.
            var l = this.Length / 2;
            var r = this.Width / 2;
            // Arc radius is half the width, so the ends are semicircles that meet the straight
            // edges at y = plus or minus r.
            var arcCenter = r;

            if (this.SlotType == SlotType.Outer) // When it's outer, the length of the line should be substracted by the radius.
            {
                // For an outer slot, Length is the full tip-to-tip size, so the straight part is
                // shorter by one width; e.g. 100 and 30 give l = 35, with tips at x = 35 + 15 =
                // 50.
                l = (this.Length - this.Width) / 2;
            }

            // Start line construction
            var points = new List<Point> { new Point(-l, r, 0), new Point(l, r, 0) };

            // Start right arc 12 o'cclock to 6 o'clock
            if (this.SlotType == SlotType.Outer)
            {
                // Twenty five samples cover from 90 degrees down to just above -90; the next
                // straight point closes the arc.
                for (var i = 0; i < 25; i++)
                {
                    var a = -((double)i / 25) * System.Math.PI;

                    // Points on the right semicircle centred at (l, 0), going clockwise from the
                    // top.
                    points.Add(new Point(l + (arcCenter * BfMath.Cos(a + (System.Math.PI / 2))), arcCenter * BfMath.Sin(a + (System.Math.PI / 2)), 0));
                }
            }

            // End right arc
            points.Add(new Point(l, -r, 0));
            // Bottom edge runs right to left, so the outline stays one continuous loop.
            points.Add(new Point(-l, -r, 0));

            // Left arc 6 o'clock to 12 o'clock
            if (this.SlotType == SlotType.Outer)
            {
                for (var i = 0; i < 25; i++)
                {
                    var a = ((double)i / 25) * System.Math.PI;
                    // Left semicircle centred at (-l, 0), going from the bottom up over the far
                    // left; the loop closes on the first point.
                    points.Add(new Point(-l - (arcCenter * BfMath.Cos(a - (System.Math.PI / 2))), arcCenter * BfMath.Sin(a - (System.Math.PI / 2)), 0));
                }
            }

            return points;
        }

        /// <inheritdoc />
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            return primitiveVisitor.Visit(this);
        }

        /// <inheritdoc />
        internal override void Convert(ModelToDataConverter converter, CoreItem item)
        {
            var dataItem = item as CoreSlot;
            if (dataItem != null)
            {
                dataItem.Width = this.Width;
                dataItem.Length = this.Length;
                dataItem.CornerRadius = this.CornerRadius;
                dataItem.SlotType = this.SlotType;
            }

            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.Width): 
                    this._width = (double)newValue; 
                    this.NotifyFeatureDependees(); 
                    break; 
                case nameof(this.CornerRadius): 
                    this._cornerRadius = (double)newValue; 
                    this.NotifyFeatureDependees(); 
                    break;
                case nameof(this.Length): 
                    this._length = (double)newValue; 
                    this.NotifyFeatureDependees(); 
                    break;
                case nameof(this.SlotType):
                    // Parsing the text form accepts the enum value or its name, whichever way the
                    // value was boxed.
                    this._slotType = (SlotType)System.Enum.Parse(typeof(SlotType), newValue.ToString());
                    this.NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
