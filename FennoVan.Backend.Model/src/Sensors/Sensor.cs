/*
 * Sensor model mapped to Data.Sensors.Sensor and derived from Machine; both constructors only
 * forward to the base, so construction and conversion from a data item are handled by the Machine
 * hierarchy, and the class itself supplies only a default display name.
 */
using Data = FennoVan.Core.Data;
using Core = FennoVan.Core;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;

namespace FennoVan.Backend.Model.Sensors
{
  [TypeMapping(typeof(Data.Sensors.Sensor))]
  public class Sensor : Machines.Machine
  {
    #region Constructors
    internal Sensor(IModelManager modelManager)
      : base(modelManager)
    {
    }

    internal Sensor(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
      : base(modelManager, converter, item, keepDataId)
    {
    }
    #endregion

    #region Properties
    #region DefaultName
    /// <summary>
    /// Get a user-friendly default name for this item.
    /// </summary>
    public override string DefaultName => "White Light";
    #endregion
    #endregion
  }
}
