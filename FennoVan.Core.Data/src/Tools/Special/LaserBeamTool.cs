/*
 * A Tool subtype with no members of its own, used by TrackerSensor.
 */
using System;

namespace FennoVan.Core.Data.Tools.Special;

[Serializable]
public class LaserBeamTool : Tool
{
}
