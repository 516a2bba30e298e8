/*
 * A model item that has a placement, appearance settings, two lists of primitive items (Primitives
 * and SnappingPrimitives) and an optional alignment. Its Transform is relative to PhysicalParent,
 * and AbsoluteTransform composes the parent chain to give the world placement. Local setters go
 * through Set or SetNoEvent with change callbacks, while OnPropertyChanged and OnTransformChanged
 * write the backing fields directly. The data-backed constructor and Convert map the same fields
 * in opposite directions. The lifecycle hooks run the base step first, then both primitive lists,
 * then the alignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FennoVan.Backend.Model.Alignments;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Features.Behaviours;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;

using Color = LanreFen.FennoVan.Core.Data.Color;
using LanreFen.FennoVan.Core.Data;

using Data = FennoVan.Core.Data;

namespace FennoVan.Backend.Model
{
    [TypeMapping(typeof(Data.VisualItem))]
    public class VisualItem : Item, IVisualModel, IDependency
    {
        internal VisualItem(IModelManager modelManager)
            : base(modelManager)
        {
            _physicalParent = new DependencyProperty(this, nameof(PhysicalParent), false);
            SnappingPrimitives = new ObservableCollection(this, nameof(SnappingPrimitives), ModelManager);
            Primitives = new ObservableCollection(this, nameof(Primitives), ModelManager);
        }

        internal VisualItem(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _physicalParent = new DependencyProperty(this, nameof(PhysicalParent), false);
            SnappingPrimitives = new ObservableCollection(this, nameof(SnappingPrimitives), ModelManager);

            Primitives = new ObservableCollection(this, nameof(Primitives), ModelManager);

            // Data of another type leaves the field defaults: identity transform, normal material,
            // visible, draggable and no alignment.
            if (!(item is Data.VisualItem data))
            {
                return;
            }

            _canDrag = data.CanDrag;
            // Transform is read without a null check, so visual data must carry one; Color may be
            // null.
            _transform = data.Transform.Clone();
            _color = data.Color?.Clone();
            _material = data.Material;
            _isVisible = data.IsVisible;
            _visibilityStyle = data.VisibilityStyle;
            _isTransparent = data.IsTransparent;
            _showCoordinatesFrame = data.ShowCoordinatesFrame;

            foreach (Data.Primitives.Primitive primitive in data.Primitives)
            {
                Primitives.AddOnLoad(converter.Create<Item>(primitive));
            }

            foreach (Data.Primitives.Primitive snappingPrimitive in data.SnappingPrimitives)
            {
                SnappingPrimitives.AddOnLoad(converter.Create<Item>(snappingPrimitive));
            }

            if (data.PhysicalParent != null)
            {
                // The parent is not assigned here; the stored key is handed to the converter
                // together with the dependency property that should receive it.
                converter.RegisterReference(_physicalParent, data.PhysicalParent);
            }

            if (data.Alignment != null)
            {
                _alignment = converter.Create<Alignments.Alignment>(data.Alignment);
                // Assigning the field directly skips the Alignment setter, so no delete,
                // initialize or update scheduling happens during loading.
                _alignment.Parent = this;
            }
        }

        public override string DefaultName => "Visual Item";

        public ObservableCollection Primitives { get; }
        
        public ObservableCollection SnappingPrimitives { get; }

        protected Transform _transform = Transform.Identity;

        public virtual Transform Transform
        {
            get => _transform;

            // SetNoEvent takes a callback that notifies items depending on this one and publishes
            // a dedicated transform change through the model manager, carrying both old and new
            // values.
            set => SetNoEvent(
                ref _transform,
                value,
                (oldValue, newValue) =>
                {
                    DependencyManager.NotifyDependeesOnChange();
                    ModelManager.PublishTransformChanged(this, oldValue, newValue);
                });
        }

        public Transform AbsoluteTransform
        {
            // Composes the parent's absolute transform with the local one, recursing up the parent
            // chain; for pure translations, a parent at x=10 and a local x=5 give an absolute
            // x=15.
            get => PhysicalParent != null
                ? PhysicalParent.AbsoluteTransform * Transform
                : Transform;

            set
            {
                if (PhysicalParent == null)
                {
                    Transform = value;
                }
                else
                {
                    // Solves for the local transform so that the getter returns value: with the
                    // parent at x=10, setting an absolute x=12 stores a local x=2.
                    Transform = PhysicalParent.AbsoluteTransform.Inverse() * value;
                }
            }
        }

        private Color _color;

        public Color Color
        {
            get => _color;
            set => Set(ref _color, value);
        }

        private Material _material = Material.CreateNormalMaterial();

        public Material Material
        {
            get => _material;
            set => Set(ref _material, value);
        }

        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set => Set(ref _isVisible, value);
        }

        private VisibilityStyle _visibilityStyle;

        public VisibilityStyle VisibilityStyle
        {
            get => _visibilityStyle;
            set => Set(ref _visibilityStyle, value);
        }

        private bool _isTransparent;

        public bool IsTransparent
        {
            get => _isTransparent;
            set => Set(ref _isTransparent, value);
        }

        private bool _showCoordinatesFrame;

        public bool ShowCoordinatesFrame
        {
            get => _showCoordinatesFrame;
            set => Set(ref _showCoordinatesFrame, value);
        }

        private readonly DependencyProperty _physicalParent;

        public IVisualModel PhysicalParent
        {
            get => _physicalParent.Get<IVisualModel>();
            // The setter uses SetAndNotify, while incoming PhysicalParent messages use plain Set
            // on the same property.
            set => _physicalParent.SetAndNotify(value);
        }

        private bool _canDrag = true;

        public virtual bool CanDrag
        {
            // An aligned item is never draggable, whatever the stored flag holds; Convert saves
            // this effective value, so an aligned item is stored with CanDrag false and reloads
            // with the flag false.
            get => _canDrag && Alignment == null;
            set => Set(ref _canDrag, value);
        }
        
        private Alignment _alignment;

        public Alignments.Alignment Alignment
        {
            get => _alignment;

            // Replacing the alignment deletes the old one. A new one is given this item as parent,
            // initialized and scheduled for an update, while setting null only deletes the old
            // one.
            set => Set(ref _alignment, value,
                (oldAlignment, newAlignment) =>
                {
                    oldAlignment?.Delete();

                    if (newAlignment == null)
                    {
                        return;
                    }
                    
                    newAlignment.Parent = this;
                    newAlignment.Initialize();
                    ModelManager.ScheduleUpdate(Alignment);
                });
        }

        public bool IsAligned => Alignment != null;

        public virtual GraphicLayer Layer => GraphicLayer.Shape;

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // Dropping inside only cell items or cell item groups moves their graphics into this
            // item and returns without base.Drop. List.TrueForAll is true for an empty list, so an
            // empty drop inside also takes this path. The cast requires every dropped item to be a
            // VisualItem.
            if (dropItems.TrueForAll(item => item is Cell.CellItem || item is Cell.CellItemGroup) &&
                dropPosition == DropPosition.Inside)
            {
                AssignGraphics(dropItems.Cast<VisualItem>().ToList());
                return;
            }

            // Dropping exactly one feature with a frame behaviour inside aligns this item to that
            // frame through the Alignment setter, which deletes any previous alignment; base.Drop
            // still runs afterwards.
            if (dropItems.FirstOrDefault() is Feature feature &&
                feature.Behaviour is FrameBehaviour &&
                dropItems.Count == 1 &&
                dropPosition == DropPosition.Inside)
            {
                var newAlignment = ModelManager.Create<FrameAlignment>();
                newAlignment.Frame = feature;
                Alignment = newAlignment;
            }

            base.Drop(dropItems, dropPosition);
        }

        /// <summary>
        /// The direct parent is checked first, then the search continues through the parent's own
        /// FindPhysicalParent; the result is null when there is no parent.
        /// </summary>
        public T FindPhysicalParent<T>() where T : class
        {
            if (PhysicalParent is T parent)
            {
                return parent;
            }

            IVisualModel visualParent = PhysicalParent;
            if (visualParent == null)
            {
                return null;
            }

            return visualParent.FindPhysicalParent<T>();
        }

        protected override void OnInitializing(bool publish)
        {
            base.OnInitializing(publish);
            Primitives.InitializeInternal(publish);
            SnappingPrimitives.InitializeInternal(publish);

            Alignment?.InitializeInternal(publish);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            Primitives.DeleteInternal();
            SnappingPrimitives.DeleteInternal();
            Alignment?.DeleteInternal();
        }

        /// <summary>
        /// Moves the primitives of the given shapes into this item while keeping their world
        /// placement, gives uncoloured primitives their shape's colour, and deletes the shapes
        /// afterwards.
        /// </summary>
        public virtual void AssignGraphics(List<VisualItem> shapes)
        {
            var primitives = new List<Primitives.Primitive>();

            foreach (var shape in shapes)
            {
                foreach (var primitive in shape.Primitives.Cast<Primitives.Primitive>())
                {
                    // Re-expresses the primitive in this item's frame. With translations only,
                    // this item at x=5, a shape at x=8 and a primitive at local x=1 give a new
                    // local x=1+8-5=4.
                    primitive.Transform = AbsoluteTransform.Inverse() * shape.AbsoluteTransform *
                                          primitive.Transform;

                    if (primitive.Color == null) // if no color for primitive assign the shapes color
                    {
                        primitive.Color = shape.Color;
                    }

                    primitives.Add(primitive);
                }
            }

            // The primitives are collected across all shapes first, so the list receives a single
            // AddRange.
            Primitives.AddRange(primitives);

            foreach (var shape in shapes)
            {
                shape?.Delete();
            }
        }

        public virtual void Unassign(bool saveTransform = true)
        {
            // Copies the placement computed against the current parent into the local transform
            // before the parent is asked to unassign.
            if (saveTransform)
            {
                Transform = AbsoluteTransform;
            }

            // Only a PhysicalItem parent is asked to unassign its child; for any other parent,
            // only the transform step above applies.
            if (PhysicalParent is PhysicalItem physicalParent)
            {
                physicalParent.UnassignChild();
            }
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);

            Primitives.IterateTopDown(actionOnItem);
            SnappingPrimitives.IterateTopDown(actionOnItem);

            Alignment?.IterateAllTopDown(actionOnItem);
        }

        /// <summary>
        /// Fills the Data.VisualItem fields before base.Convert. The parent is stored only by its
        /// Id, the alignment only when one exists, and both primitive lists in their current order;
        /// other data types go straight to the base.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, Data.Item item)
        {
            if (item is Data.VisualItem data)
            {
                data.CanDrag = CanDrag;
                data.Transform = Transform.Clone();
                data.Color = _color?.Clone();
                data.Material = Material;
                data.IsVisible = IsVisible;
                data.VisibilityStyle = VisibilityStyle;
                data.IsTransparent = IsTransparent;
                data.ShowCoordinatesFrame = ShowCoordinatesFrame;
                data.PhysicalParent = PhysicalParent?.Id;
                data.Layer = Layer;

                if (Alignment != null)
                {
                    data.Alignment = converter.Convert<Data.Alignments.Alignment>(Alignment);
                }

                foreach (Item primitive in Primitives)
                {
                    data.Primitives.Add(converter.Convert<Data.Primitives.Primitive>(primitive));
                }

                foreach (Item snappingPrimitive in SnappingPrimitives)
                {
                    data.SnappingPrimitives.Add(converter.Convert<Data.Primitives.Primitive>(snappingPrimitive));
                }
            }

            base.Convert(converter, item);
        }

        public override void OnTransformChanged(Transform transform)
        {
            // Applies an incoming transform by writing the field directly, so unlike the setter it
            // does not publish another transform change, but dependees are still notified.
            _transform = transform;
            DependencyManager.NotifyDependeesOnChange();
            base.OnTransformChanged(transform);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // Applies an incoming change to the backing field instead of the setter, so no Set
            // callbacks run; the bool properties expect a non-null boxed bool because the value is
            // cast directly.
            switch (propertyName)
            {
                case nameof(Color):
                    _color = (Color)newValue;
                    break;
                case nameof(Material):
                    _material = (Material)newValue;
                    break;
                case nameof(VisibilityStyle):
                    _visibilityStyle = (VisibilityStyle)newValue;
                    break;
                case nameof(CanDrag):
                    _canDrag = (bool)newValue;
                    break;
                case nameof(IsVisible):
                    _isVisible = (bool)newValue;
                    break;
                case nameof(IsTransparent):
                    _isTransparent = (bool)newValue;
                    break;
                case nameof(ShowCoordinatesFrame):
                    _showCoordinatesFrame = (bool)newValue;
                    break;
                case nameof(PhysicalParent):
                    // The parent arrives as a key; a value that is not a BfKey becomes null, and
                    // when TryResolve fails, the current parent is kept.
                    if (ModelManager.TryResolve(newValue as BfKey, out VisualItem parent))
                    {
                        _physicalParent.Set(parent);
                    }

                    break;
                case nameof(Alignment):
                    // Unlike the Alignment setter, a resolved alignment replaces the field without
                    // deleting the old one or initializing the new one; only its parent is set.
                    if (ModelManager.TryResolve(newValue as BfKey, out Alignments.Alignment alignment))
                    {
                        _alignment = alignment;
                        if (_alignment != null)
                        {
                            _alignment.Parent = this;
                        }
                    }

                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, FennoVan.Communication.Messaging.Data.ListChangedEvent listMessage)
        {
            // Both names are checked independently, and base.OnListChanged runs whatever the name.
            if (listName == Primitives.ListName)
            {
                Primitives.HandleListChanged(listMessage);
            }

            if (listName == SnappingPrimitives.ListName)
            {
                SnappingPrimitives.HandleListChanged(listMessage);
            }

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            // Lists are matched in order: Primitives, then SnappingPrimitives, then the base
            // item's lists.
            if (listName == Primitives.ListName)
            {
                return Primitives;
            }

            if (listName == SnappingPrimitives.ListName)
            {
                return SnappingPrimitives;
            }
            
            return base.GetListByName(listName);
        }
    }
}
