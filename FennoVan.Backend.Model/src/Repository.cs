/*
 * Holds fourteen named observable child collections and keeps them in step with a Data.Repository.
 * Loading goes through the converter constructor, which rebuilds each stored child with
 * converter.Create and AddOnLoad; saving goes through Convert, which writes each child back with
 * converter.Convert. Initialization, deletion and both traversals walk the collections in one
 * fixed order, starting with TemporaryObjects, alongside a call to the base Item. Name-keyed
 * methods route list messages and lookups to the collection whose ListName matches. Drag-and-drop
 * places items into lists by their type, and any change to Programs renumbers its commands.
 */
using System.Collections.Generic;
using System.Linq;
using Core = FennoVan.Core;
using Data = FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Communication.Messaging.Data;

namespace FennoVan.Backend.Model
{
  /// <summary>
  /// TypeMapping ties this model class to Data.Repository, the type that the converter constructor
  /// reads and Convert writes.
  /// </summary>
  [TypeMapping(typeof(Data.Repository))]
  public class Repository : Item
  {
    #region Constructors
    /// <summary>
    /// Creates an empty repository: each collection gets this repository as owner, a list name and
    /// the model manager, and no children are added.
    /// </summary>
    internal Repository(IModelManager modelManager)
      : base(modelManager)
    {
      TemporaryObjects = new Collections.ObservableCollection(this, "TemporaryObjects", modelManager);
      Lights = new Collections.ObservableCollection(this, "Lights", modelManager);
      Parts = new Collections.ObservableCollection(this, "Parts", modelManager);
      Fixtures = new Collections.ObservableCollection(this, "Fixtures", modelManager);
      CellItems = new Collections.ObservableCollection(this, "CellItems", modelManager);
      Features = new Collections.ObservableCollection(this, "Features", modelManager);
      Machines = new Collections.ObservableCollection(this, "Machines", modelManager);
      Sensors = new Collections.ObservableCollection(this, "Sensors", modelManager);
      Programs = new Collections.ObservableCollection(this, "Programs", modelManager);
      SecurityDevices = new Collections.ObservableCollection(this, "SecurityDevices", modelManager);
      Targets = new Collections.ObservableCollection(this, "Targets", modelManager);
      Workspaces = new Collections.ObservableCollection(this, "Workspaces", modelManager);
      Measurements = new Collections.ObservableCollection(this, "Measurements", modelManager);
      ReportItems = new Collections.ObservableCollection(this, "ReportItems", modelManager);
    }

    /// <summary>
    /// Builds the repository from a stored data object. The collections must exist before the loops
    /// below fill them, so they are created first, exactly as in the other constructor.
    /// </summary>
    internal Repository(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
      : base(modelManager, converter, item, keepDataId)
    {
      TemporaryObjects = new Collections.ObservableCollection(this, "TemporaryObjects", modelManager);
      Lights = new Collections.ObservableCollection(this, "Lights", modelManager);
      Parts = new Collections.ObservableCollection(this, "Parts", modelManager);
      Fixtures = new Collections.ObservableCollection(this, "Fixtures", modelManager);
      CellItems = new Collections.ObservableCollection(this, "CellItems", modelManager);
      Features = new Collections.ObservableCollection(this, "Features", modelManager);
      Machines = new Collections.ObservableCollection(this, "Machines", modelManager);
      Sensors = new Collections.ObservableCollection(this, "Sensors", modelManager);
      Programs = new Collections.ObservableCollection(this, "Programs", modelManager);
      SecurityDevices = new Collections.ObservableCollection(this, "SecurityDevices", modelManager);
      Targets = new Collections.ObservableCollection(this, "Targets", modelManager);
      Workspaces = new Collections.ObservableCollection(this, "Workspaces", modelManager);
      Measurements = new Collections.ObservableCollection(this, "Measurements", modelManager);
      ReportItems = new Collections.ObservableCollection(this, "ReportItems", modelManager);

      // When item is not a Data.Repository the cast yields null and every collection stays empty,
      // although the base constructor has already processed item.
      Data.Repository dataItem = item as Data.Repository;
      if (dataItem == null)
        return;

      // Each stored child is turned into a model Item by the converter and added with AddOnLoad,
      // keeping the stored order. TemporaryObjects has no stored counterpart and is not filled
      // here.
      foreach (Data.Item child in dataItem.Lights)
        Lights.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Parts)
        Parts.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Fixtures)
        Fixtures.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.CellItems)
        CellItems.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Features)
        Features.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Machines)
        Machines.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Sensors)
        Sensors.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Programs)
        Programs.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.SecurityDevices)
        SecurityDevices.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Targets)
        Targets.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Workspaces)
        Workspaces.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.Measurements)
        Measurements.AddOnLoad(converter.Create<Item>(child));

      foreach (Data.Item child in dataItem.ReportItems)
        ReportItems.AddOnLoad(converter.Create<Item>(child));
    }
    #endregion

    #region Properties
    #region DefaultName
    /// <summary>
    /// Get a user-friendly default name for this item.
    /// </summary>
    public override string DefaultName => "Repository";
    #endregion

    #region Collections
    /// <summary>
    /// Not loaded by the converter constructor and not written by Convert, but still initialized,
    /// deleted, traversed and reachable by list name like the other collections.
    /// </summary>
    public Collections.ObservableCollection TemporaryObjects { get; }
    public Collections.ObservableCollection ReportItems { get; }

    /// <summary>
    /// A list of Lights.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection Lights { get; }

    /// <summary>
    /// A list of Parts.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection Parts { get; }

    /// <summary>
    /// A list of Fixtures.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection Fixtures { get; }

    /// <summary>
    /// A list of Cell Items.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection CellItems { get; }

    /// <summary>
    /// A list of Features.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection Features { get; }

    /// <summary>
    /// A list of Machine.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection Machines { get; }

    /// <summary>
    /// A list of Sensors.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection Sensors { get; }

    /// <summary>
    /// A list of Programs.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection Programs { get; }

    /// <summary>
    /// A list of security devices.
    /// This is a direct reference to an actual list so
    /// do not modify the Guid manually.
    /// </summary>
    public Collections.ObservableCollection SecurityDevices { get; }

    public Collections.ObservableCollection Targets { get; }

    public Collections.ObservableCollection Workspaces { get; }

    public Collections.ObservableCollection Measurements { get; }
    #endregion
    #endregion

    #region Methods
    /// <summary>
    /// Places dropped items by type. Each TrueForAll test is separate rather than an else-if chain,
    /// so a list that passes several tests is added to several collections; TrueForAll is true for
    /// an empty list, so an empty drop passes every test but adds nothing. Programs, Parts and
    /// SecurityDevices are accepted whatever listName is. base.Drop always runs afterwards and
    /// receives the position but not the list name.
    /// </summary>
    public override void Drop(List<Item> dropItems, string listName, DropPosition dropPostion)
    {
      if (dropItems.TrueForAll(dropItem => dropItem is Programs.Program))
        Programs.AddRange(dropItems.Cast<Programs.Program>().ToList());

      if (dropItems.TrueForAll(dropItem => dropItem is Cell.CellItem))
      {
        foreach(var cellItem in dropItems.OfType<Cell.CellItem>())
        {
          // Cell items are not moved into Parts or Fixtures as they are: each is wrapped in a
          // newly created part or fixture that takes the cell item as its graphics. A drop on any
          // list other than these three ignores the cell items.
          if(listName == Parts.ListName)
          {
            var newItem = ModelManager.Create<Parts.Part>();
            // The new item is initialized with publish set to true before the collection receives
            // it.
            newItem.Initialize(true);
            newItem.AssignGraphics(new List<VisualItem> { cellItem });
            Parts.Add(newItem);
          }
          else if (listName == Fixtures.ListName)
          {
            var newItem = ModelManager.Create<Fixtures.Fixture>();
            newItem.Initialize(true);
            newItem.AssignGraphics(new List<VisualItem> { cellItem });
            Fixtures.Add(newItem);
          }
          else if (listName == CellItems.ListName)
          {
            CellItems.Add(cellItem);
          }
        }
      }

      // Features accepts a mix of Feature and Group items, but only when the drop targets the
      // Features list.
      if (dropItems.TrueForAll(dropItem => dropItem is Features.Feature || dropItem is Group) && listName == Features.ListName)
        Features.AddRange(dropItems);

      if (dropItems.TrueForAll(dropItem => dropItem is Parts.Part))
        Parts.AddRange(dropItems.Cast<Parts.Part>().ToList());

      if (dropItems.TrueForAll(dropItem => dropItem is SecurityDevices.SecurityDevice))
        SecurityDevices.AddRange(dropItems.Cast<SecurityDevices.SecurityDevice>().ToList());

      base.Drop(dropItems, dropPostion);
    }

    /// <summary>
    /// Numbers every command under Programs in one pass: currentLine starts at 1 and is passed by
    /// ref, so each command reads the counter and may advance it for the next one. If each command
    /// takes one line, three commands get 1, 2 and 3, in the order that GetChildren returns them.
    /// </summary>
    internal void UpdateProgramLineNumbers()
    {
      var currentLine = 1;
      var comands = GetChildren<Programs.Commands.Command>(Programs);
      foreach (var command in comands)
        command.SetLineNumber(ref currentLine);
    }

    /// <summary>
    /// A change in the Programs list can add, remove or reorder commands, so their line numbers are
    /// recomputed before the base handler runs.
    /// </summary>
    internal override void OnListChanged(string listName)
    {
      if (listName == Programs.ListName)
        UpdateProgramLineNumbers();

      base.OnListChanged(listName);
    }

    /// <summary>
    /// Initializes each collection, TemporaryObjects first, and only then the repository itself
    /// through the base call; publish is passed on unchanged.
    /// </summary>
    protected override void OnInitializing(bool publish)
    {
      TemporaryObjects.InitializeInternal(publish);

      Lights.InitializeInternal(publish);
      Parts.InitializeInternal(publish);
      Fixtures.InitializeInternal(publish);
      CellItems.InitializeInternal(publish);
      Features.InitializeInternal(publish);
      Machines.InitializeInternal(publish);
      Sensors.InitializeInternal(publish);
      Programs.InitializeInternal(publish);
      SecurityDevices.InitializeInternal(publish);
      Targets.InitializeInternal(publish);
      Workspaces.InitializeInternal(publish);
      Measurements.InitializeInternal(publish);
      ReportItems.InitializeInternal(publish);

      base.OnInitializing(publish);
    }

    /// <summary>
    /// Deletes the contents of every collection before the base deletion of the repository, so
    /// children are processed before their parent.
    /// </summary>
    protected override void OnDeleting()
    {
      TemporaryObjects.DeleteInternal();

      Lights.DeleteInternal();
      Parts.DeleteInternal();
      Fixtures.DeleteInternal();
      CellItems.DeleteInternal();
      Features.DeleteInternal();
      Machines.DeleteInternal();
      Sensors.DeleteInternal();
      Programs.DeleteInternal();
      SecurityDevices.DeleteInternal();
      Targets.DeleteInternal();
      Workspaces.DeleteInternal();
      Measurements.DeleteInternal();
      ReportItems.DeleteInternal();

      base.OnDeleting();
    }

    /// <summary>
    /// Visits the repository through the base call first, then each collection in the fixed order,
    /// so the repository is seen before any of its children.
    /// </summary>
    internal override void IterateAllTopDown(System.Action<Item> actionOnItem)
    {
      base.IterateAllTopDown(actionOnItem);

      TemporaryObjects.IterateTopDown(actionOnItem);

      Lights.IterateTopDown(actionOnItem);
      Parts.IterateTopDown(actionOnItem);
      Fixtures.IterateTopDown(actionOnItem);
      CellItems.IterateTopDown(actionOnItem);
      Features.IterateTopDown(actionOnItem);
      Machines.IterateTopDown(actionOnItem);
      Sensors.IterateTopDown(actionOnItem);
      Programs.IterateTopDown(actionOnItem);
      SecurityDevices.IterateTopDown(actionOnItem);
      Targets.IterateTopDown(actionOnItem);
      Workspaces.IterateTopDown(actionOnItem);
      Measurements.IterateTopDown(actionOnItem);
      ReportItems.IterateTopDown(actionOnItem);
    }

    /// <summary>
    /// Same order as IterateAllTopDown, but each collection uses its tree traversal instead of
    /// IterateTopDown.
    /// </summary>
    internal override void IterateTreeTopDown(System.Action<Item> actionOnItem)
    {
      base.IterateTreeTopDown(actionOnItem);

      TemporaryObjects.IterateTreeTopDown(actionOnItem);

      Lights.IterateTreeTopDown(actionOnItem);
      Parts.IterateTreeTopDown(actionOnItem);
      Fixtures.IterateTreeTopDown(actionOnItem);
      CellItems.IterateTreeTopDown(actionOnItem);
      Features.IterateTreeTopDown(actionOnItem);
      Machines.IterateTreeTopDown(actionOnItem);
      Sensors.IterateTreeTopDown(actionOnItem);
      Programs.IterateTreeTopDown(actionOnItem);
      SecurityDevices.IterateTreeTopDown(actionOnItem);
      Targets.IterateTreeTopDown(actionOnItem);
      Workspaces.IterateTreeTopDown(actionOnItem);
      Measurements.IterateTreeTopDown(actionOnItem);
      ReportItems.IterateTreeTopDown(actionOnItem);
    }

    /// <summary>
    /// Writes each child into the matching list of the data object, list by list in the fixed
    /// order, then calls base.Convert. TemporaryObjects is not written, and an item that is not a
    /// Data.Repository skips the lists but still reaches base.Convert.
    /// </summary>
    internal override void Convert(ModelToDataConverter converter, Data.Item item)
    {
      Data.Repository dataItem = item as Data.Repository;
      if (dataItem != null)
      {
        foreach (var child in Lights)
          dataItem.Lights.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Parts)
          dataItem.Parts.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Fixtures)
          dataItem.Fixtures.Add(converter.Convert<Data.Item>(child));

        foreach (var child in CellItems)
          dataItem.CellItems.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Features)
          dataItem.Features.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Machines)
          dataItem.Machines.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Sensors)
          dataItem.Sensors.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Programs)
          dataItem.Programs.Add(converter.Convert<Data.Item>(child));

        foreach (var child in SecurityDevices)
          dataItem.SecurityDevices.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Targets)
          dataItem.Targets.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Workspaces)
          dataItem.Workspaces.Add(converter.Convert<Data.Item>(child));

        foreach (var child in Measurements)
          dataItem.Measurements.Add(converter.Convert<Data.Item>(child));

        foreach (var child in ReportItems)
          dataItem.ReportItems.Add(converter.Convert<Data.Item>(child));
      }

      base.Convert(converter, item);
    }

    public override void OnListChanged(string listName, ListChangedEvent listMessage)
    {
      // Hands the message to the collection whose ListName equals listName. The tests are separate
      // ifs, so every collection is checked, and base.OnListChanged receives the message in every
      // case; an unknown name reaches only the base.
      if (listName == TemporaryObjects.ListName)
        TemporaryObjects.HandleListChanged(listMessage);

      if (listName == Lights.ListName)
        Lights.HandleListChanged(listMessage);
      if (listName == Parts.ListName)
        Parts.HandleListChanged(listMessage);
      if (listName == Fixtures.ListName)
        Fixtures.HandleListChanged(listMessage);
      if (listName == CellItems.ListName)
        CellItems.HandleListChanged(listMessage);
      if (listName == Features.ListName)
        Features.HandleListChanged(listMessage);
      if (listName == Machines.ListName)
        Machines.HandleListChanged(listMessage);
      if (listName == Sensors.ListName)
        Sensors.HandleListChanged(listMessage);
      if (listName == Programs.ListName)
        Programs.HandleListChanged(listMessage);
      if (listName == SecurityDevices.ListName)
        SecurityDevices.HandleListChanged(listMessage);
      if (listName == Targets.ListName)
        Targets.HandleListChanged(listMessage);
      if (listName == Workspaces.ListName)
        Workspaces.HandleListChanged(listMessage);
      if (listName == Measurements.ListName)
        Measurements.HandleListChanged(listMessage);
      if (listName == ReportItems.ListName)
        ReportItems.HandleListChanged(listMessage);

      base.OnListChanged(listName, listMessage);
    }

    /// <summary>Get a list of children on this parent by the list name.</summary>
    public override IObservableList<Item> GetListByName(string listName)
    {
      // Returns the first collection whose ListName matches; an unmatched name falls through to
      // base.GetListByName.
      if (listName == TemporaryObjects.ListName)
        return TemporaryObjects;

      if (listName == Lights.ListName)
        return Lights;
      if (listName == Parts.ListName)
        return Parts;
      if (listName == Fixtures.ListName)
        return Fixtures;
      if (listName == CellItems.ListName)
        return CellItems;
      if (listName == Features.ListName)
        return Features;
      if (listName == Machines.ListName)
        return Machines;
      if (listName == Sensors.ListName)
        return Sensors;
      if (listName == Programs.ListName)
        return Programs;
      if (listName == SecurityDevices.ListName)
        return SecurityDevices;
      if (listName == Targets.ListName)
        return Targets;
      if (listName == Workspaces.ListName)
        return Workspaces;
      if (listName == Measurements.ListName)
        return Measurements;
      if (listName == ReportItems.ListName)
        return ReportItems;

      return base.GetListByName(listName);
    }
    #endregion
  }
}
