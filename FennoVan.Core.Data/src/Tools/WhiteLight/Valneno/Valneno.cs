/*
 * Valneno settings set TcpStandOff to 780 for every lens, then pick standoff limits and a field of
 * view by lens diameter.
 */
using System;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Tools.WhiteLight.Valneno;

[Serializable]
public class ValnenoSettings : WhiteLightSettings
{
    /// <summary>
    /// Marked as the JSON constructor, so deserialization passes LenseDiameter in and rebuilds the
    /// derived values.
    /// </summary>
    [JsonConstructor]
    public ValnenoSettings(ValnenoLenseDiameter lenseDiameter)
    {
        LenseDiameter = lenseDiameter;
        TcpStandOff = 780; // [mm]

        // Each case sets MinStandOff before reading it for FieldOfView. For D20, for example,
        // BfMath.Atan receives 250.0 / 650 ≈ 0.385. A diameter not listed keeps the base values
        // 200, 400 and π/4, but still gets TcpStandOff 780.
        switch (LenseDiameter)
        {
            case ValnenoLenseDiameter.D20:
                MinStandOff = 650; // [mm]
                MaxStandOff = 880; // [mm]
                FieldOfView = BfMath.Atan(250.0 / this.MinStandOff);
                break;
            case ValnenoLenseDiameter.D28:
                MinStandOff = 680; // [mm]
                MaxStandOff = 860; // [mm]
                FieldOfView = BfMath.Atan(190.0 / this.MinStandOff);
                break;
            case ValnenoLenseDiameter.D60:
                MinStandOff = 750; // [mm]
                MaxStandOff = 810; // [mm]
                FieldOfView = BfMath.Atan(78.0 / this.MinStandOff);
                break;
        }
    }

    public ValnenoLenseDiameter LenseDiameter { get; set; }
}

[Serializable]
public class ValnenoBlaze600 : WhiteLightTool
{
}

[Serializable]
public class ValnenoWLS400 : WhiteLightTool
{
}
