/*
 * A white-light sensor subtype with no members of its own.
 */
using System;

namespace FennoVan.Core.Data.Sensors.WhiteLight.Aicon;

[Serializable]
public class AiconSensor : WhiteLightSensor
{
}
