/*
 * Models a white-light sensor whose only own data is a reference to a white-light tool, held in a
 * DependencyProperty. Loading hands the stored tool key to the converter instead of resolving it,
 * Convert writes back the tool's Id, and incoming Tool changes are resolved through the model
 * manager. The sensor's Name follows the tool's name whenever a tool is set.
 */
using Data = FennoVan.Core.Data;
using Core = FennoVan.Core;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;

namespace FennoVan.Backend.Model.Sensors.WhiteLight
{
  [TypeMapping(typeof(Data.Sensors.WhiteLight.WhiteLightSensor))]
  public class WhiteLightSensor : Sensor
  {
    #region Fields
    /// <summary>
    /// Backing store for Tool; both constructors create it before anything else uses it.
    /// </summary>
    private readonly DependencyProperty _tool;
    #endregion

    #region Constructors
    internal WhiteLightSensor(IModelManager modelManager)
      : base(modelManager)
    {
      _tool = new DependencyProperty(this, nameof(Tool), true);
    }

    internal WhiteLightSensor(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
      : base(modelManager, converter, item, keepDataId)
    {
      _tool = new DependencyProperty(this, nameof(Tool), true);

      Data.Sensors.WhiteLight.WhiteLightSensor dataItem = item as Data.Sensors.WhiteLight.WhiteLightSensor;
      if (dataItem == null)
        return;

      // Only a non-null key is registered: the converter receives the property together with the
      // key, and this constructor does not set Tool itself.
      if (dataItem.Tool != null)
        converter.RegisterReference(_tool, dataItem.Tool);
    }
    #endregion

    #region Properties
    #region DefaultName
    /// <summary>
    /// Get a user-friendly default name for this item.
    /// </summary>
    public override string DefaultName => "White Light";
    #endregion

    #region Name
    /// <summary>
    /// Returns the tool's name when a tool with a name is set, otherwise the base name; the setter
    /// discards any value, so the name cannot be changed through this property.
    /// </summary>
    public override string Name { get { return Tool?.Name ?? base.Name; } set { } }
    #endregion

    #region Sensor
    #region Tool

    public Tools.WhiteLight.WhiteLightTool Tool
    {
      get { return _tool.Get<Tools.WhiteLight.WhiteLightTool>(); }
      set { _tool.SetAndNotify(value); }
    }
    #endregion
    #endregion
    #endregion

    #region Methods
    internal override void Convert(ModelToDataConverter converter, Data.Item item)
    {
      Data.Sensors.WhiteLight.WhiteLightSensor dataItem = item as Data.Sensors.WhiteLight.WhiteLightSensor;
      // A missing tool is written as a null key.
      if (dataItem != null)
        dataItem.Tool = Tool?.Id;

      base.Convert(converter, item);
    }

    public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
    {
      // An incoming Tool change carries a key. When the key is missing or does not resolve, the
      // reference is cleared.
      if (propertyName == nameof(Tool))
        _tool.Set(ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out Tools.WhiteLight.WhiteLightTool tool) ? tool : null);

      // The base handler runs for every property name, including Tool.
      base.OnPropertyChanged(propertyName, oldValue, newValue);
    }
    #endregion
  }
}
