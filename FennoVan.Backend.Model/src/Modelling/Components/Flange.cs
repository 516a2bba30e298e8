/*
 * Models the last link of a chain, which carries at most one tool and accepts no further links.
 * When built from data, the tool is handed to the converter as a named reference to fill, not
 * assigned directly. The Tool setter keeps the tool's PhysicalParent pointing at this flange and
 * clears it on the replaced tool. OnDeleting and UnassignChild detach the tool, and Convert writes
 * its id back to the data. Offset and Joint always read as null.
 */
using System.Collections.Generic;
using System.Linq;

using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Tools;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Backend.Model.Machines;
using FennoVan.Backend.Model.Modelling.Components.Offsets;
using FennoVan.Backend.Model.Modelling.Joints;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Logging;

using DataItem = FennoVan.Core.Data.Item;
using FlangeData = FennoVan.Core.Data.Modelling.Components.Flange;

namespace FennoVan.Backend.Model.Modelling.Components;

/// <summary>
/// Model representation for a Flange.
/// </summary>
[AllowNonUniqueName]
[TypeMapping(typeof(FlangeData))]
public class Flange : Link
{
    #region Private Variables

    /// <summary>
    /// The converter fills this field through the name passed with nameof in the data constructor.
    /// </summary>
    PhysicalItem _tool = null;

    #endregion Private Variables

    #region Internal Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Flange"/> class.
    /// </summary>
    internal Flange(IModelManager modelManager) : base(modelManager) { }

    internal Flange(
        IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
        base(modelManager, converter, item, keepDataId)
    {
        // Data of any other type gets only the base construction and no tool.
        if (item is not FlangeData data)
        {
            return;
        }

        if (data.Tool is not null)
        {
            // The converter receives the field name and the tool value from the data, so the field
            // is set through the converter rather than here.
            converter.RegisterReference(this, nameof(_tool), data.Tool);
        }
    }

    #endregion Internal Constructors

    #region Public Properties

    /// <summary>
    /// Gets a new and unique name for item
    /// </summary>
    public override string DefaultName => "Flange";

    /// <summary>
    /// The getter always returns null and the setter discards the value, so a flange never exposes
    /// an offset; Joint below works the same way.
    /// </summary>
    public override Offset Offset { get => null; set => _ = value; }

    public override Joint Joint { get => null; set => _ = value; }

    /// <summary>
    /// Gets the <see cref="Tool"/>
    /// </summary>
    public PhysicalItem Tool
    {
        get => _tool;
        // The callback detaches the old tool before parenting the new one, so a replaced tool does
        // not keep this flange as its parent.
        set =>
            Set(ref _tool, value, (oldTool, newTool) =>
            {
                if (oldTool is not null)
                {
                    oldTool.PhysicalParent = null;
                }

                if (newTool is not null)
                {
                    newTool.PhysicalParent = this;
                }
            });
    }

    #endregion Public Properties

    public override void Drop(List<Item> dropItems, DropPosition dropPosition)
    {
        // When dropping Inside, the drop is ignored unless every item is a Tool. Otherwise only
        // the first item counts: [Tool, Link] at another position activates that tool and ignores
        // the link.
        if (!dropItems.TrueForAll(item => item is Tool) && dropPosition is DropPosition.Inside)
        {
            return;
        }

        if (dropItems.FirstOrDefault() is Tool toolItem)
        {
            Robot.ActivateTool(toolItem);
        }
        else
        {
            base.Drop(dropItems, dropPosition);
        }
    }

    /// <summary>
    /// Only the tool's parent link is cleared here; the _tool field still holds the tool during
    /// base deletion.
    /// </summary>
    protected override void OnDeleting()
    {
        if (Tool is not null)
        {
            Tool.PhysicalParent = null;
        }

        base.OnDeleting();
    }

    public override void AssignGraphics(List<VisualItem> shapes)
    {
    }

    /// <summary>
    /// Returning itself ends the search for the flange at this link.
    /// </summary>
    internal override Flange GetFlange() => this;


    #region Public Methods

    /// <summary>
    /// Adding after a flange is refused: callers get null and a warning is logged. Insert does the
    /// same.
    /// </summary>
    public override Link Add(Link component)
    {
        Logger.Get(this).Warn(f => f("User tried to add a link to the flange"));
        return null;
    }

    public override Link Insert(Link component)
    {
        Logger.Get(this).Warn(f => f("User tried to insert a link after the flange"));
        return null;
    }

    ///<inheritdoc/>
    public override void UnassignChild()
    {
        // Goes through the setter, so the tool's PhysicalParent is also cleared.
        Tool = null;
    }

    #endregion Public Methods

    #region Internal Methods

    /// <summary>
    /// With no tool, data.Tool is left as it was.
    /// </summary>
    internal override void Convert(ModelToDataConverter converter, DataItem item)
    {
        if (item is FlangeData data && Tool is not null)
        {
            data.Tool = Tool.Id;
        }

        base.Convert(converter, item);
    }

    #endregion Internal Methods

    #region Public Methods

    ///<inheritdoc/>
    public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
    {
        // newValue is read as a BfKey. Because _tool is the out argument, the call overwrites it
        // whatever it returns, bypassing Set. The parent link is set only when resolution succeeds
        // with a non-null tool.
        if (propertyName is nameof(Tool) && ModelManager.TryResolve(newValue as BfKey, out _tool) && _tool is not null)
        {
            _tool.PhysicalParent = this;
        }

        base.OnPropertyChanged(propertyName, oldValue, newValue);
    }

    #endregion
}
