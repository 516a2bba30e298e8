/*
 * Enums for white-light tools and sensors across four namespaces: projector kind, simulation mode,
 * two lens or distance choices, and a connection state.
 */
namespace FennoVan.Core.Data.Tools.WhiteLight
{
  public enum ProjectorType
  {
    WhiteLight,
    BlueLight
  }

  public enum WhiteLightSimulationMode
  {
    Random
  }
}

namespace FennoVan.Core.Data.Tools.WhiteLight.Valneno
{
  public enum ValnenoLenseDiameter
  {
    D20,
    D28,
    D60,
    MM135
  }
}

namespace FennoVan.Core.Data.Tools.WhiteLight.Aicon
{
  public enum AiconWorkingDistance
  {
    D450,
    D650,
    MM750
  }
}

namespace FennoVan.Core.Data.Sensors.WhiteLight
{
  /// <summary>
  /// Disconnected is the zero value, so a default WhiteLightState reads as Disconnected.
  /// </summary>
  public enum WhiteLightState
  {
    Disconnected,
    Connected,
    Measuring
  }
}
