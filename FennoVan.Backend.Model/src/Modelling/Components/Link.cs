namespace FennoVan.Backend.Model.Modelling.Components
{
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Collections;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Backend.Model.Modelling.Components.Offsets;
    using FennoVan.Backend.Model.Modelling.Joints;
    using FennoVan.Communication.Messaging.Data;
    using FennoVan.Communication.Messaging.Services.Business;
    using LanreFen.FennoVan.Core.Attributes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LanreFen.FennoVan.Core.Data.Collision;
    using LanreFen.FennoVan.Core.Math;
    using System.Collections.ObjectModel;
    using BfKey = LanreFen.FennoVan.Core.Data.BfKey;
    using Data = FennoVan.Core.Data;

    /// <summary>
    /// A link present in the model. A chain is composed of connected links.
    /// Each model consists of one root link (<see cref="Model"/>) and several connected parent child links (<see cref="Link"/>).
    /// Offsets, joints and states can be assigned per link.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(Data.Modelling.Components.Link))]
    public class Link : PhysicalItem
    {
        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        private Offset _offset;

        /// <summary>
        /// Gets or sets the joints.
        /// </summary>
        private Joint _joint;

        /// <summary>
        /// Gets or sets a value indicating whether the link is in the default graphics state.
        /// </summary>
        /// <value>
        /// <c>true</c> if the link still has its default graphics; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefaultGraphics { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Link" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        internal Link(IModelManager modelManager)
            : base(modelManager)
        {
            // Children must exist before ScheduleUpdate runs, because an update may walk the child
            // list of this link.
            this.Children = new ObservableCollection(this, nameof(this.Children), this.ModelManager);
            // A new link defaults to axis-aligned bounding box collision. Links loaded from data
            // keep whatever the base constructor read.
            this.ColliderType = ColliderType.AABB;
            this.ModelManager.ScheduleUpdate(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Link" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep data identifier].</param>
        internal Link(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // The list is created before the type check so that a link built from an unrelated
            // record still has an empty, usable Children collection.
            this.Children = new ObservableCollection(this, nameof(this.Children), this.ModelManager);
            if (!(item is Data.Modelling.Components.Link link))
            {
                return;
            }

            if (link.Offset != null)
            {
                // The offset and joint are created through the converter and re-parented here. The
                // data record holds them inline, not by reference.
                this._offset = converter.Create<Offset>(link.Offset);
                this._offset.Parent = this;
            }

            if (link.Joint != null)
            {
                this._joint = converter.Create<Joint>(link.Joint);
                this._joint.Parent = this;
            }

            // Loaded links keep the stored flag, so graphics assigned earlier are not wiped by the
            // first AssignGraphics call after a reload.
            this.IsDefaultGraphics = link.IsDefaultGraphics;

            foreach (Data.Item child in link.Children)
            {
                // AddOnLoad is used instead of Add, so loading neither initializes the children
                // nor publishes them as new list changes.
                this.Children.AddOnLoad(converter.Create<Item>(child));
            }
        }

        /// <summary>
        /// Gets the default name prefix for this item.
        /// </summary>
        /// <value>
        /// The default name prefix for this item.
        /// </value>
        public override string DefaultName => "Link";

        /// <summary>
        /// Gets the <see cref="Data.GraphicLayer"/> the <see cref="Item"/> is on.
        /// </summary>
        /// <value>
        /// The <see cref="Data.GraphicLayer"/> the <see cref="Item"/> is on.
        /// </value>
        public override Data.GraphicLayer Layer => Data.GraphicLayer.Links;

        /// <summary>
        /// Gets the <see cref="Model"/> that owns the <see cref="Link"/>.
        /// </summary>
        /// <value>
        /// The <see cref="Model"/> that owns the <see cref="Link"/>.
        /// </value>
        public Model Model => this.FindParent<Model>();

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public ObservableCollection Children { get; }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>
        /// The offset.
        /// </value>
        public virtual Offset Offset
        {
            get => this._offset;
            set => this.Set(ref this._offset, value, (oldOffset, newOffset) =>
            {
                // The callback dereferences newOffset without a null check, so setting Offset to
                // null throws here, unlike Joint.
                newOffset.Parent = this;
                // Changing the offset moves this link's frame, so an update is scheduled. A joint
                // change does not schedule one.
                this.ModelManager.ScheduleUpdate(this);
                if (this.WasInitialized)
                {
                    // An offset assigned after this link was initialized would otherwise never be
                    // initialized or published.
                    newOffset.Initialize(true);
                }
            });
        }

        /// <summary>
        /// Gets the joint.
        /// </summary>
        /// <value>The joints.</value>
        public virtual Joint Joint
        {
            get => this._joint;
            set => this.Set(ref this._joint, value, (oldJoint, newJoint) =>
            {
                // Clearing the joint is allowed. The old joint is neither deleted nor detached
                // here.
                if (newJoint == null)
                {
                    return;
                }

                newJoint.Parent = this;

                if (this.WasInitialized)
                {
                    newJoint.Initialize(true);
                }
            });
        }

        /// <summary>
        /// Gets the parents <see cref="Link" />.
        /// </summary>
        /// <value>
        /// The parent <see cref="Link" />.
        /// </value>
        public Link ParentLink => this.Parent as Link;

        /// <summary>
        /// Gets a value indicating whether this instance is root.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is root; otherwise, <c>false</c>.
        /// </value>
        public bool IsRoot => this.GetRoot() == this;

        #region Internal implementation

        /// <summary>
        /// Accepts the specified <see cref="IUpdateVisitor" />.
        /// </summary>
        /// <param name="visitor">The <see cref="IUpdateVisitor" />.</param>
        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Drops the new child items.
        /// </summary>
        /// <param name="dropItems">The drop new child items.</param>
        /// <param name="dropPosition">The drop position.</param>
        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // Only the first dropped item is looked at when it is a link. Any other dropped links
            // are ignored, and non-link drops fall through to the base behaviour.
            if (dropItems.FirstOrDefault() is Link link)
            {
                // If it is a link, place it according to the drop position
                switch (dropPosition)
                {
                    // If this is a child, put new child as child.
                    case DropPosition.Inside:
                        this.Add(link);
                        return;

                    // If this is a parent, put new child before us.
                    case DropPosition.Before:
                        // The root has no ParentLink to insert under, so the model itself swaps
                        // its root.
                        if (this.IsRoot)
                        {
                            // If we are root, replace the old root.
                            this.Model.SetRoot(link);
                        }
                        else
                        {
                            // Otherwise, put us as child under the new child, and replace our child
                            this.ParentLink.Insert(link);
                        }

                        return;

                    // Otherwise, put other before self. By default put as sibling before us.
                    default:
                        this.Insert(link);
                        return;
                }
            }

            base.Drop(dropItems, dropPosition);
        }

        /// <summary>
        /// Initializes all resources of this item or associated functionality. This is invoked after the item itself was
        /// initialized.
        /// </summary>
        /// <param name="publish">
        /// if set to <c>true</c> the item will be immediately published; otherwise, you have to call
        /// <see cref="Item.Publish" />.
        /// </param>
        protected override void OnInitializing(bool publish)
        {
            // Children are initialized before base, and offset and joint after it. Changing this
            // order changes the sequence in which items are published.
            this.Children.InitializeInternal(publish);
            base.OnInitializing(publish);
            this.Offset?.InitializeInternal(publish);
            this.Joint?.InitializeInternal(publish);
        }

        /// <summary>
        /// Iterates the whole all in the relation <see cref="Item.Parent" />.
        /// </summary>
        /// <param name="actionOnItem">The action to be executed on each item.</param>
        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            // Order is self, then child links, then offset, then joint, so a parent is always
            // visited before anything below it.
            base.IterateAllTopDown(actionOnItem);
            this.Children.IterateTopDown(actionOnItem);
            this.Offset?.IterateAllTopDown(actionOnItem);
            this.Joint?.IterateAllTopDown(actionOnItem);
        }

        /// <summary>
        /// Iterates the whole all in the relation <see cref="Item.Parent" />.
        /// </summary>
        /// <param name="actionOnItem">The action to be executed on each item.</param>
        internal override void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);
            // Tree iteration follows only the child hierarchy. Offset and joint are skipped,
            // unlike IterateAllTopDown.
            this.Children.IterateTreeTopDown(actionOnItem);
        }

        /// <summary>
        /// Called before deletion of the item.
        /// </summary>
        protected override void OnDeleting()
        {
            // Children are deleted first, so the subtree goes before this link's own base deletion
            // and its offset and joint.
            this.Children.DeleteInternal();
            base.OnDeleting();
            this.Joint?.DeleteInternal();
            this.Offset?.DeleteInternal();
        }

        /// <summary>
        /// Assigns the graphics of this item.
        /// </summary>
        /// <param name="shapes">The <see cref="VisualItem" />s, which should become part of this item.</param>
        public override void AssignGraphics(List<VisualItem> shapes)
        {
            // Remove any graphics currently set if the link is still in the default state.
            if (this.IsDefaultGraphics)
            {
                // Only default graphics are replaced. Once graphics have been assigned, later
                // calls add to the existing primitives.
                this.Primitives.DeleteAll();
            }

            base.AssignGraphics(shapes);
            this.IsDefaultGraphics = false;
        }
        #endregion

        #region Model methods

        /// <summary>
        /// Gets the flange, if available.
        /// </summary>
        /// <returns>The flange containing the tool center point. Or <c>null</c> if not available on subtree.</returns>
        internal virtual Flange GetFlange()
        {
            // Depth-first search over child links. The first flange found in child order wins. A
            // plain link returns null, so only an overriding type can supply a flange.
            foreach (var child in this.GetChildren<Link>(this.Children))
            {
                var flange = child.GetFlange();
                
                if (flange != null)
                {
                    return flange;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the root.
        /// </summary>
        /// <returns>The first <see cref="Link"/> not having a parent.</returns>
        public Link GetRoot()
        {
            // Recursion depth equals the chain depth. A cycle in the parent links would not
            // terminate.
            if (this.ParentLink == null)
            {
                return this;
            }

            return this.ParentLink.GetRoot();
        }

        /// <summary>
        /// Adds the specified component to the children.
        /// </summary>
        /// <param name="component">The <see cref="Link" /> to be added.</param>
        /// <returns>The link added.</returns>
        public virtual Link Add(Link component)
        {
            // Initializing before adding means a link added to a live tree is already published
            // when the list change arrives.
            if (this.WasInitialized && !component.WasInitialized)
            {
                component.Initialize(true);
            }

            // Removing and re-adding moves an existing child to the end of the list instead of
            // duplicating it.
            if (this.Children.Contains(component))
            {
                this.Children.Remove(component);
            }

            this.Children.Add(component);
            return component;
        }

        /// <summary>
        /// <para>Inserts the specified component above the current one.</para>
        /// <para>Inserted component is placed above this one, so will become this <see cref="ParentLink" />.</para>
        /// </summary>
        /// <param name="component">The <see cref="Link" /> to be inserted.</param>
        /// <returns>The link inserted.</returns>
        public virtual Link Insert(Link component)
        {
            if (this.WasInitialized && !component.WasInitialized)
            {
                component.Initialize(true);
            }

            if (this.Children.Contains(component))
            {
                this.Children.Remove(component);
            }

            // Every current child link moves under the inserted component, which then becomes this
            // link's only link child. For example, children B and C under A: Insert(X) gives A → X
            // → B, C. Per the summary the component goes below this link, not above it.
            component.Children.AddRange(this.GetChildren<Link>(this.Children));
            this.Children.Add(component);
            return component;
        }

        /// <summary>
        /// Gets the <see cref="Link" /> with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The associated child.</returns>
        public Link GetLink(string name)
        {
            // The name match ignores case, and the first match in depth-first order is returned,
            // because names need not be unique here.
            if (string.Equals(this.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return this;
            }

            // Select is lazy, so the search stops at the first subtree that returns a match.
            return this.GetChildren<Link>(this.Children).Select(child => child.GetLink(name)).FirstOrDefault(link => link != null);
        }

        /// <summary>
        /// Gets the <see cref="Link" /> with the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>The associated child.</returns>
        public Link GetLink(BfKey id)
        {
            if (this.Id == id)
            {
                return this;
            }

            // Depth-first, preorder search by identifier. Returns null when no link in this
            // subtree matches.
            return this.GetChildren<Link>(this.Children).Select(child => child.GetLink(id)).FirstOrDefault(link => link != null);
        }

        /// <summary>
        /// Iterates the whole tree and applies the given function at each node.
        /// </summary>
        /// <param name="action">The action.</param>
        public void Iterate(Action<Link> action)
        {
            // Preorder: the action sees a parent before any of its children.
            action.Invoke(this);

            foreach (var child in this.GetChildren<Link>(this.Children))
            {
                child.Iterate(action);
            }
        }

        /// <summary>
        /// Removes the specified child from the children.
        /// </summary>
        /// <param name="component">The component.</param>
        public void Remove(Link component)
        {
            this.Children.Remove(component);
        }

        /// <summary>
        /// Gets the number of joints in the current subtree.
        /// </summary>
        /// <param name="jointCount">The buffer.</param>
        internal void GetJointCount(ref int jointCount)
        {
            // The count is added into the caller's value and never reset, so the caller must start
            // it at zero. For example, a chain of three links where two have joints adds 2.
            if (this.Joint != null)
            {
                jointCount++;
            }

            foreach (var child in this.GetChildren<Link>(this.Children))
            {
                child.GetJointCount(ref jointCount);
            }
        }

        /// <summary>
        /// Gets the kinematic links.
        /// </summary>
        /// <param name="links">The links.</param>
        public void GetKinematicLinks(IList<Link> links)
        {
            // Each ancestor is inserted at index 0, so the list ends up ordered root first and
            // this link last. For example, calling it on C in A → B → C gives [A, B, C]. Existing
            // entries are pushed to the end.
            links.Insert(0, this);
            this.ParentLink?.GetKinematicLinks(links);
        }

        /// <summary>
        /// Gets the last link in the chain.
        /// </summary>
        /// <returns>The last <see cref="Link"/>.</returns>
        internal Link GetLastLink()
        {
            // Only the first child link is followed, so side branches are ignored.
            var child = this.GetChildren<Link>(this.Children).FirstOrDefault();
            if (child == null)
            {
                return this;
            }

            // A flange is not counted as the last link; the link that carries it is.
            if (child is Flange) 
            {
                return this;
            }

            return child.GetLastLink();
        }
        #endregion

        #region Conversion

        /// <summary>
        /// Converts to.
        /// </summary>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The converted item.</param>
        internal override void Convert(ModelToDataConverter converter, Data.Item item)
        {
            // Offset and joint are serialized inline, and children in list order, matching how the
            // loading constructor rebuilds them.
            if (item is Data.Modelling.Components.Link link)
            {
                if (Offset != null)
                {
                    link.Offset = converter.Convert<Data.Modelling.Components.Offsets.Offset>(this.Offset);
                }

                if (Joint != null)
                {
                    link.Joint = converter.Convert<Data.Modelling.Joints.Joint>(this.Joint);
                }

                link.IsDefaultGraphics = IsDefaultGraphics;

                foreach (var child in Children)
                {
                    link.Children.Add(converter.Convert<Data.Item>(child));
                }
            }

            base.Convert(converter, item);
        }

        #endregion
        
        #region Property changed handler

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.Joint):
                    // The incoming value is a key, and the field is written directly to avoid
                    // raising the change again. When resolution fails, TryResolve's out value
                    // replaces the field.
                    this.ModelManager.TryResolve(newValue as BfKey, out this._joint);
                    if (this._joint != null)
                    {
                        this._joint.Parent = this;
                    }

                    break;

                case nameof(this.Offset):
                    this.ModelManager.TryResolve(newValue as BfKey, out this._offset);
                    if (this._offset != null)
                    {
                        this._offset.Parent = this;
                    }

                    break;
            }
            
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Called when the transform changed.
        /// </summary> 
        /// <param name="transform">The transform.</param>
        public override void OnTransformChanged(Transform transform)
        {
            // Only the cached transform is stored. No update is scheduled for the children here.
            this._transform = transform;
        }

        /// <summary>
        /// Called when a list changed.
        /// </summary>
        /// <param name="listName">The name of the list.</param>
        /// <param name="listMessage">The message list message.</param>
        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            if (listName == Children.ListName)
            {
                Children.HandleListChanged(listMessage);
            }

            base.OnListChanged(listName, listMessage);
        }

        /// <summary>
        /// Gets a child list with the given name;
        /// </summary>
        /// <param name="listName">The name.</param>
        /// <returns>The child list.</returns>
        public override Backend.Model.Interfaces.IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Children.ListName)
            {
                return Children;
            }

            return base.GetListByName(listName);
        }
        #endregion
    }
}
