/*
 * Aicon settings fix the standoff values in the constructor according to the working distance.
 * Because the setters are protected, the chosen distance decides these values for the life of the
 * object.
 */
using System;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Tools.WhiteLight.Aicon;

[Serializable]
public class AiconSettings : WhiteLightSettings
{
    /// <summary>
    /// Marked as the JSON constructor, so deserialization passes WorkingDistance through here and
    /// recomputes the standoffs.
    /// </summary>
    [JsonConstructor]
    public AiconSettings(AiconWorkingDistance workingDistance)
    {
        WorkingDistance = workingDistance;

        // Base initializers run first. A distance other than D450 or D650 therefore keeps
        // MinStandOff 200, MaxStandOff 400 and TcpStandOff 0.
        switch (workingDistance)
        {
            case AiconWorkingDistance.D450:
                TcpStandOff = 370.0;
                MinStandOff = 259.0;
                MaxStandOff = 481.0;
                FieldOfView = MaxAngleOfIncidence;
                break;
            case AiconWorkingDistance.D650:
                TcpStandOff = 540.0;
                MinStandOff = 380.0;
                MaxStandOff = 700.0;
                FieldOfView = MaxAngleOfIncidence;
                break;
        }
    }

    public AiconWorkingDistance WorkingDistance { get; set; }
}

[Serializable]
public class AiconPrimeScan : WhiteLightTool
{
}
