/*
 * Holds a kinematic model as a tree under a single root Link. Construction from data creates the
 * root through the converter and parents it to this model. The private Root setter, used by
 * SetRoot and SetExtension, also sets the root's physical parent to the enclosing Machine.
 * Initialization, traversal and deletion are passed on to the root. SetExtension splices another
 * model in front of this one. The existing root then hangs under the link that held the
 * extension's flange.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Modelling.Components.Offsets;
using FennoVan.Backend.Model.Modelling.Components;
using FennoVan.Backend.Model.Modelling.Joints;
using FennoVan.Backend.Model.Tools;
using FennoVan.Core.Data;
using ModelData = FennoVan.Core.Data.Modelling.Model;
using LinkData = FennoVan.Core.Data.Modelling.Components.Link;

using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

using DataItem = FennoVan.Core.Data.Item;
using FennoVan.Backend.Model.Interfaces;

namespace FennoVan.Backend.Model.Modelling;

/// <summary>
/// Model representation for a Model.
/// </summary>
[AllowNonUniqueName]
[TypeMapping(typeof(ModelData))]
public class Model : Item
{
    #region Private Variables

    /// <summary>
    /// Can be null; most members guard with ?., but GetJointCount does not.
    /// </summary>
    Link _root;

    #endregion Private Variables

    #region Internal Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Model"/> class.
    /// </summary>
    internal Model(IModelManager modelManager) : base(modelManager) { }

    internal Model(
        IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
        base(modelManager, converter, item, keepDataId)
    {
        if (item is not ModelData dataModel)
        {
            return;
        }

        if (dataModel.Root is null)
        {
            return;
        }

        // The converter's result is cast to Link, so root data that creates any other Item type
        // throws InvalidCastException.
        _root = (Link)converter.Create<Item>(dataModel.Root);
        // Unlike the setter, construction does not set the root's PhysicalParent.
        _root.DependencyManager.SetParent(this, null);
    }

    #endregion Internal Constructors

    #region Public Properties

    /// <summary>
    /// Gets a new and unique name for item
    /// </summary>
    public override string DefaultName => "Model";

    /// <summary>
    /// Gets the root link.
    /// </summary>
    public Link Root
    {
        get => _root;
        private set
        {
            // When Set reports no change, the root is not parented again.
            if (!Set(ref _root, value))
            {
                return;
            }

            // Clearing the root skips parenting entirely.
            if (_root is null)
            {
                return;
            }

            _root.DependencyManager.SetParent(this, null);
            // The physical parent is whichever Machine FindParent returns for this model.
            _root.PhysicalParent = FindParent<Machines.Machine>();
        }
    }

    /// <summary>
    /// Gets the Flange of the <see cref="Root"/>
    /// </summary>
    public Flange Flange => Root?.GetFlange();

    /// <summary>
    /// Gets the <see cref="Joint"/>s of all kinematic <see cref="Link"/>s that have one.
    /// </summary>
    public List<Joint> KinematicJoints
    {
        get
        {
            var links = new List<Link>();
            // Links are collected from the flange, so only links that GetKinematicLinks finds from
            // there contribute. Links without a joint are dropped. With no root or flange the list
            // is empty.
            Root?.GetFlange()?.GetKinematicLinks(links);
            return links.Where(link => link.Joint is not null).Select(link => link.Joint).ToList();
        }
    }

    #endregion Public Properties

    #region Internal Methods

    protected override void OnInitializing(bool publish)
    {
        // The root subtree is initialized before the model's own base initialization.
        Root?.InitializeInternal(publish);

        base.OnInitializing(publish);
    }

    internal override void IterateAllTopDown(Action<Item> actionOnItem)
    {
        // Top-down order: this model is visited before any link in the root subtree.
        base.IterateAllTopDown(actionOnItem);

        Root?.IterateAllTopDown(actionOnItem);
    }

    internal override void IterateTreeTopDown(Action<Item> actionOnItem)
    {
        base.IterateTreeTopDown(actionOnItem);

        Root?.IterateTreeTopDown(actionOnItem);
    }

    protected override void OnDeleting()
    {
        // The link tree is deleted before the model itself.
        Root?.DeleteInternal();

        base.OnDeleting();
    }

    #endregion Internal Methods

    #region Public Methods

    public Link SetRoot(Link root)
    {
        if (Root is not null)
        {
            // Only an empty model accepts a root; a second call throws. Passing null to an empty
            // model leaves it empty and returns null.
            throw new InvalidOperationException("Cannot add a second root!");
        }

        Root = root;

        return root;
    }

    public void SetExtension(Model extensionModel)
    {
        // Example: this model is A→F1 and the extension is B→C→F2. rootFlange is C, F2 is deleted,
        // A is added under C, and Root becomes B. The result is B→C→A→F1, and the extension is
        // left empty. The flange is checked before the root, so a model with neither reports the
        // flange.
        var modelFlange = extensionModel.Flange;

        if (modelFlange is null)
        {
            throw new InvalidOperationException("Extension flange not found");
        }

        var modelRoot = extensionModel.Root ?? throw new InvalidOperationException("Extension root not found");
        // Captured before the flange is deleted, then used as the point where the current root is
        // attached.
        var rootFlange = modelFlange.ParentLink;

        modelFlange.Delete();

        if (Root is not null)
        {
            rootFlange.Add(Root);
        }

        Root = modelRoot;
        // Allowed because the private setter is reachable from another instance of the same class;
        // it also reports the change.
        extensionModel.Root = null;
    }

    public int GetJointCount()
    {
        var result = 0;
        // Requires a root: with none this throws NullReferenceException. The count accumulates
        // through the ref argument across the tree.
        Root.GetJointCount(ref result);
        return result;
    }

    /// <summary>
    /// Gets a <see cref="Link"/> that matches a given name
    /// </summary>
    /// <param name="name">The name to retrieve the first match from</param>
    public Link this[string name] => Root?.GetLink(name);

    /// <summary>
    /// Gets a <see cref="Link"/> that matches a given <see cref="BfKey"/>d identification.
    /// </summary>
    /// <param name="id">The identifier to retrieve the first match from</param>
    public Link this[BfKey id] => Root?.GetLink(id);

    #endregion Public Methods

    #region Internal Methods

    internal override void Convert(ModelToDataConverter converter, DataItem item)
    {
        if (item is ModelData dataModel && Root is not null)
        {
            // The whole link tree is converted as nested LinkData. With no root, dataModel.Root is
            // left untouched.
            dataModel.Root = converter.Convert<LinkData>(Root);
        }

        base.Convert(converter, item);
    }

    #endregion Internal Methods

    #region Public Methods

    ///<inheritdoc/>
    public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
    {
        // Changes arriving by property name are resolved from a BfKey. The same parenting as the
        // setter is applied, without going through Set. If resolution fails, _root keeps its old
        // value, because the out target is a local.
        if (propertyName is nameof(Root) && ModelManager.TryResolve(newValue as BfKey, out Link link))
        {
            _root = link;

            if (_root is not null)
            {
                _root.DependencyManager.SetParent(this, null);
                _root.PhysicalParent = FindParent<Machines.Machine>();
            }
        }

        base.OnPropertyChanged(propertyName, oldValue, newValue);
    }

    #endregion
}
