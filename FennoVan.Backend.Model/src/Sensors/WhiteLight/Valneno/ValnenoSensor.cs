/*
 * Valneno sensor model, mapped to Data.Sensors.WhiteLight.Valneno.ValnenoSensor. Both constructors
 * only forward to WhiteLightSensor, which handles the tool reference and conversion, so the class
 * adds nothing beyond its type mapping and its own default name.
 */
using Data = FennoVan.Core.Data;
using Core = FennoVan.Core;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;

namespace FennoVan.Backend.Model.Sensors.WhiteLight.Valneno
{
  [TypeMapping(typeof(Data.Sensors.WhiteLight.Valneno.ValnenoSensor))]
  public class ValnenoSensor : WhiteLightSensor
  {
    #region Constructors
    internal ValnenoSensor(IModelManager modelManager)
      : base(modelManager)
    {
    }

    internal ValnenoSensor(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
      : base(modelManager, converter, item, keepDataId)
    {
    }
    #endregion

    #region Properties
    #region DefaultName
    /// <summary>
    /// Get a user-friendly default name for this item.
    /// </summary>
    public override string DefaultName => "Valneno";
    #endregion
    #endregion
  }
}
