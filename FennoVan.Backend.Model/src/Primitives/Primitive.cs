namespace FennoVan.Backend.Model.Primitives
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Cell;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Features;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Features;
    using FennoVan.Core.Data.Primitives;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;

    using CoreItem = FennoVan.Core.Data.Item;
    using Feature = FennoVan.Backend.Model.Features.Feature;
    using CorePrimitive = FennoVan.Core.Data.Primitives.Primitive;

    /// <summary>
    /// Represents a primitive in <see cref="IModel"/>.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CorePrimitive))]
    public abstract class Primitive : VisualItem
    {
        /// <summary>
        /// Field for <see cref="IsInside"/>.
        /// </summary>
        private bool _isInside;

        /// <summary>
        /// Field for <see cref="ShowNormal"/>.
        /// </summary>
        private bool _showNormal;

        /// <summary>
        /// Field for <see cref="IgnoreForCollisions"/>.
        /// </summary>
        private bool _ignoreForCollisions;

        /// <summary>
        /// Field for <see cref="Type"/>.
        /// </summary>
        private PrimitiveType _type = PrimitiveType.Actual;

        /// <summary>
        /// Initializes a new instance of the <see cref="Primitive"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        internal Primitive(IModelManager modelManager)
            : base(modelManager)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Primitive"/> class.
        /// </summary>
        /// <param name="modelManager">The model manager.</param>
        /// <param name="converter">The converter.</param>       
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep this instance's current <see cref="Core.Data.Item.DataId"/>].</param>
        internal Primitive(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Items that are not core primitives keep the defaults: Actual type and all flags
            // false.
            var coreItem = item as CorePrimitive;
            if (coreItem == null)
            {
                return;
            }

            this._ignoreForCollisions = coreItem.IgnoreForCollisions;
            this._isInside = coreItem.IsInside;
            this._showNormal = coreItem.ShowNormal;
            this._type = coreItem.Type;
        }

        /// <inheritdoc />
        public override bool CanDrag => false;

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Primitive";

        /// <inheritdoc />
        public override Transform Transform
        {
            get => this._transform;
            // Transform changes bypass the normal property event and use a dedicated transform
            // publication, then tell both direct and feature dependees.
            set => this.SetNoEvent(ref this._transform, value, (oldValue, newValue) =>
                {
                    this.ModelManager.PublishTransformChanged(this, oldValue, newValue);
                    this.DependencyManager.NotifyDependeesOnChange();
                    this.NotifyFeatureDependees();
                });
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a 2d feature.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a 2d feature; otherwise, <c>false</c>.
        /// </value>
        public virtual bool Is2DFeature => false;

        /// <summary>
        /// Gets a value indicating whether this instance is nominal.
        /// </summary>
        /// <remarks>
        /// Primitives can be of type Actual or Nominal.
        /// Actual primitives are part of the model.
        /// Nominal primitives are not part of the model but loaded from file for checking a model's geometry.
        /// </remarks>
        /// <value>
        /// <c>true</c> if this instance is nominal; otherwise, <c>false</c>.
        /// </value>
        public bool IsNominal => this.Type == PrimitiveType.Nominal;

        /// <summary>
        /// Gets a value indicating whether this instance is actual.
        /// </summary>
        /// <remarks>
        /// Primitives can be of type Actual or Nominal.
        /// Actual primitives are part of the model.
        /// Nominal primitives are not part of the model but loaded from file for checking a model's geometry.
        /// </remarks>
        /// <value>
        /// <c>true</c> if this instance is actual; otherwise, <c>false</c>.
        /// </value>
        public bool IsActual => this.Type == PrimitiveType.Actual;

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <remarks>
        /// To be used during transformation stage.
        /// </remarks>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public virtual GeometryType GeometryType => GeometryType.Point;

        /// <summary>
        /// Gets or sets the type of the primitive.
        /// </summary>
        /// <value>
        /// The type of the primitive.
        /// </value>
        public PrimitiveType Type
        {
            get => this._type;

            set => this.Set(ref this._type, value, nameof(this.Type));
        }

        public bool IsInside
        {
            get => this._isInside;

            set => this.Set(ref this._isInside, value, nameof(this.IsInside));
        }

        public bool ShowNormal
        {
            get => this._showNormal;

            set => this.Set(ref this._showNormal, value, nameof(this.ShowNormal));
        }

        public bool IgnoreForCollisions
        {
            get => this._ignoreForCollisions;

            set => this.Set(ref this._ignoreForCollisions, value, nameof(this.IgnoreForCollisions));
        }

        /// <summary>
        /// Gets the absolute origin.
        /// </summary>
        /// <value>
        /// The absolute origin.
        /// </value>
        public Point AbsoluteOrigin => this.AbsoluteTransform.Origin;

        /// <summary>
        /// Gets the absolute ez.
        /// </summary>
        /// <value>
        /// The absolute ez.
        /// </value>
        public NormalVector AbsoluteNormal => this.AbsoluteTransform.Ez;

        /// <inheritdoc />
        public abstract List<Point> GetRelativeOutlinePoints();

        /// <inheritdoc />
        public abstract TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor);

        /// <summary>
        /// Reverse the transform.
        /// </summary>
        public virtual void Reverse()
        {
            // Default reversal is half a turn about the local X axis, so the local Z direction
            // points the other way.
            this.Transform = this.Transform * Transform.CreateFromEulerXyz(System.Math.PI, 0, 0);
        }

        /// <inheritdoc />
        public override void Unassign(bool saveTransform = true)
        {
            // Unassign moves this primitive into a new cell item of the same name.
            CellItem cellItem = this.ModelManager.Create<CellItem>();
            cellItem.Initialize(true);
            cellItem.Primitives.Add(this);
            cellItem.Name = this.Name;
            // With saveTransform, the cell takes the primitive's absolute placement, so resetting
            // the primitive to identity below keeps it where it was.
            if (saveTransform)
            {
                cellItem.Transform = saveTransform ? this.AbsoluteTransform : this.Transform;
            }

            // Without saveTransform the placement is dropped and the primitive sits at the cell
            // origin.
            this.Transform = Transform.Identity;

            // Add to item repo
            this.ModelManager.Repository.CellItems.Add(cellItem);
        }

        /// <summary>
        /// Sets and notifies feature dependees.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>True if the value was set; otherwise false.</returns>
        protected bool SetAndNotifyFeatureDependees<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            // An equal value returns false before anything is published.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            // The field is updated before publishing, so listeners already see the new value.
            T oldValue = field;
            field = value;
            this.ModelManager.PublishPropertyChanged(this, propertyName, oldValue, value);
            this.NotifyFeatureDependees();
            return true;
        }

        /// <summary>
        /// Sets and notifies feature dependees.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="condition">Additional condition required for set action.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>True if the value was set; otherwise false.</returns>
        protected bool SetAndNotifyFeatureDependees<T>(ref T field, T value, bool condition, [CallerMemberName]string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            // A failed condition leaves the field unchanged and silently returns false.
            if (!condition)
            {
                return false;
            }

            T oldValue = field;
            field = value;
            this.ModelManager.PublishPropertyChanged(this, propertyName, oldValue, value);
            this.NotifyFeatureDependees();
            return true;
        }

        /// <summary>
        /// Notifies the feature dependees.
        /// </summary>
        protected void NotifyFeatureDependees()
        {
            // Only the nearest parent feature is told; a primitive with no feature parent still
            // publishes a geometry change.
            this.FindParent<Feature>()?.DependencyManager.NotifyDependeesOnChange();

            this.ModelManager.PublishGeometryChanged(this);
        }

        /// <inheritdoc />
        internal override void Convert(ModelToDataConverter converter, CoreItem item)
        {
            var dataItem = item as CorePrimitive;
            if (dataItem != null)
            {
                dataItem.IgnoreForCollisions = this.IgnoreForCollisions;
                dataItem.IsInside = this.IsInside;
                dataItem.ShowNormal = this.ShowNormal;
                dataItem.Type = this.Type;
            }

            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnTransformChanged(Transform transform)
        {
            base.OnTransformChanged(transform);
            // Feature dependees are refreshed after the base handles the new transform.
            this.NotifyFeatureDependees();
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.IgnoreForCollisions):
                    this._ignoreForCollisions = (bool)newValue;
                    break;
                case nameof(this.IsInside):
                    this._isInside = (bool)newValue;
                    break;
                case nameof(this.ShowNormal):
                    this._showNormal = (bool)newValue;
                    break;
                case nameof(this.Type):
                    this._type = (PrimitiveType)newValue;
                    break;
            }

            // Unknown property names fall through to the base, which handles shared fields.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
