/*
 * Hardware-category warnings keyed by the id passed in: heartbeat timeout, manual mode, safety
 * with a message, and measurement RMS with its value. Only the key and the type enter equality, so
 * two RMS warnings for one measurement compare equal whatever their Rms values.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class RobotHeartBeatTimeoutWarning : Warning
  {
    public RobotHeartBeatTimeoutWarning(BfKey id) : base(id, Category.Hardware)
    {
    }
  }

  [Serializable]
  public class RobotInManualModeWarning : Warning
  {
    public RobotInManualModeWarning(BfKey id) : base(id, Category.Hardware)
    {
    }
  }

  [Serializable]
  public class RobotSafetyWarning : Warning
  {
    public RobotSafetyWarning(BfKey id, string message) : base(id, Category.Hardware)
    {
      Message = message;
    }

    public string Message { get; }
  }

  [Serializable]
  public class MeasurementRmsWarning : Warning
  {
    public MeasurementRmsWarning(BfKey measurementId, double rms) : base(measurementId, Category.Hardware)
    {
      Rms = rms;
    }

    public double Rms { get; }
  }
}
