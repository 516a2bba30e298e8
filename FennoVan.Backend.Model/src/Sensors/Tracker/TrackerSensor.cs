/*
 * Extends the sensor with a laser beam tool child, camera and beam origin transforms, settings, a
 * state and a locked tool. The converter constructor copies these from a Data tracker sensor and
 * Convert writes them back; the laser beam tool is parented to this sensor and is initialized,
 * deleted and traversed along with it. Incoming property changes write the backing fields
 * directly, and the locked tool arrives only as a key that is resolved through the model manager.
 */
using Data = FennoVan.Core.Data;
using Core = FennoVan.Core;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Tools.Special;

namespace FennoVan.Backend.Model.Sensors.Tracker
{
  [TypeMapping(typeof(Data.Sensors.Tracker.TrackerSensor))]
  public class TrackerSensor : Sensor
  {
    #region Fields
    private LanreFen.FennoVan.Core.Data.Measurements.TrackerState _state;
    /// <summary>
    /// Starts with default settings and identity origins, so these values are set even when the
    /// tracker is built without stored data.
    /// </summary>
    private Data.Sensors.Tracker.TrackerSettings _settings = new Data.Sensors.Tracker.TrackerSettings();
    private LanreFen.FennoVan.Core.Math.Transform _cameraOrigin = LanreFen.FennoVan.Core.Math.Transform.Identity;
    private LanreFen.FennoVan.Core.Math.Transform _beamOrigin = LanreFen.FennoVan.Core.Math.Transform.Identity;
    /// <summary>
    /// Set only by OnPropertyChanged from a resolved key; LockedTool has no setter.
    /// </summary>
    private Tools.Tool _lockedTool;
    #endregion

    #region Constructors
    /// <summary>
    /// Creates a fresh laser beam tool and registers this sensor as its parent through the tool's
    /// dependency manager.
    /// </summary>
    internal TrackerSensor(IModelManager modelManager)
      : base(modelManager)
    {
      LaserBeamTool = modelManager.Create<LaserBeamTool>();
      LaserBeamTool.DependencyManager.SetParent(this, null);
    }

    internal TrackerSensor(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
      : base(modelManager, converter, item, keepDataId)
    {
      // For any other item type the cast is null, and the tracker keeps its field defaults.
      Data.Sensors.Tracker.TrackerSensor dataItem = item as Data.Sensors.Tracker.TrackerSensor;
      if (dataItem == null)
        return;

      // The stored laser beam tool is rebuilt by the converter and reparented here; stored null
      // settings fall back to a new default object, so Settings is not null after loading.
      LaserBeamTool = converter.Create<LaserBeamTool>(dataItem.LaserBeamTool);
      LaserBeamTool.DependencyManager.SetParent(this, null);
      _cameraOrigin = dataItem.CameraOrigin;
      _beamOrigin = dataItem.BeamOrigin;
      _settings = dataItem.Settings ?? new Data.Sensors.Tracker.TrackerSettings();
    }
    #endregion

    #region Properties
    #region DefaultName
    /// <summary>
    /// Get a user-friendly default name for this item.
    /// </summary>
    public override string DefaultName => "Tracker";
    #endregion

    #region Settings
    public Data.Sensors.Tracker.TrackerSettings Settings
    {
      get { return _settings; }
      set { Set(ref _settings, value, nameof(Settings)); }
    }
    #endregion

    #region CameraOrigin
    public LanreFen.FennoVan.Core.Math.Transform CameraOrigin
    {
      get { return _cameraOrigin; }
      set { Set(ref _cameraOrigin, value, nameof(CameraOrigin)); }
    }
    #endregion

    #region BeamOrigin
    public LanreFen.FennoVan.Core.Math.Transform BeamOrigin
    {
      get { return _beamOrigin; }
      set { Set(ref _beamOrigin, value, nameof(BeamOrigin)); }
    }
    #endregion

    #region LaserBeamTool
    public LaserBeamTool LaserBeamTool { get; }
    #endregion

    #region State
    public LanreFen.FennoVan.Core.Data.Measurements.TrackerState State
    {
      get { return _state; }
      set { Set(ref _state, value, nameof(State)); }
    }
    #endregion

    #region LockedTool
    public Tools.Tool LockedTool => _lockedTool;
    #endregion
    #endregion

    #region Overrides
    /// <summary>
    /// The laser beam tool is initialized before the sensor's own base initialization.
    /// </summary>
    protected override void OnInitializing(bool publish)
    {
      LaserBeamTool.InitializeInternal(publish);

      base.OnInitializing(publish);
    }

    /// <summary>
    /// The laser beam tool is deleted before the sensor's own base deletion.
    /// </summary>
    protected override void OnDeleting()
    {
      LaserBeamTool.DeleteInternal();

      base.OnDeleting();
    }

    internal override void IterateAllTopDown(System.Action<Item> actionOnItem)
    {
      // Base traversal runs first, so the sensor is visited before its laser beam tool.
      base.IterateAllTopDown(actionOnItem);
      LaserBeamTool.IterateAllTopDown(actionOnItem);
    }

    internal override void IterateTreeTopDown(System.Action<Item> actionOnItem)
    {
      base.IterateTreeTopDown(actionOnItem);
      LaserBeamTool.IterateTreeTopDown(actionOnItem);
    }

    /// <summary>
    /// Converts the laser beam tool and copies the origins and settings into the data object before
    /// base.Convert; other data types go straight to the base.
    /// </summary>
    internal override void Convert(ModelToDataConverter converter, Data.Item item)
    {
      Data.Sensors.Tracker.TrackerSensor dataItem = item as Data.Sensors.Tracker.TrackerSensor;
      if (dataItem != null)
      {
        dataItem.LaserBeamTool = converter.Convert<Core.Data.Tools.Special.LaserBeamTool>(LaserBeamTool);
        dataItem.CameraOrigin = CameraOrigin;
        dataItem.BeamOrigin = BeamOrigin;
        dataItem.Settings = Settings;
      }

      base.Convert(converter, item);
    }

    /// <summary>
    /// Applies a change by writing the backing field instead of going through the public setter.
    /// newValue is cast to the property's type, so a value of another type throws
    /// InvalidCastException. Names not listed here go only to the base.
    /// </summary>
    public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
    {
      switch (propertyName)
      {
        case nameof(BeamOrigin):
          _beamOrigin = (LanreFen.FennoVan.Core.Math.Transform)newValue;
          break;
        case nameof(CameraOrigin):
          _cameraOrigin = (LanreFen.FennoVan.Core.Math.Transform)newValue;
          break;
        case nameof(Settings):
          _settings = (Data.Sensors.Tracker.TrackerSettings)newValue;
          break;
        case nameof(State):
          _state = (LanreFen.FennoVan.Core.Data.Measurements.TrackerState)newValue;
          break;
        case nameof(LockedTool):
          // LockedTool arrives as a key: any other value becomes null through the cast, and
          // TryResolve writes its result straight into _lockedTool.
          ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out _lockedTool);
          break;
      }

      base.OnPropertyChanged(propertyName, oldValue, newValue);
    }
    #endregion
  }
}
