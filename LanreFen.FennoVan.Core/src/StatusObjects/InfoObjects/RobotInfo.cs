/*
 * Hardware-category infos for robot events, each keyed by the id passed in: motion started and
 * completed, connected, disconnected, not ready, restart and safety. Equality uses only the key
 * and the type, so two events of the same kind for the same id compare equal even at different
 * times. The message of RobotSafetyInfo takes no part in that comparison either.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class RobotCompletedMotionInfo : Info
  {
    public RobotCompletedMotionInfo(BfKey id) : base(id, Category.Hardware)
    {
    }
  }

  [Serializable]
  public class RobotConnectedInfo : Info
  {
    public RobotConnectedInfo(BfKey id) : base(id, Category.Hardware)
    {
    }
  }

  [Serializable]
  public class RobotDisconnectedInfo : Info
  {
    public RobotDisconnectedInfo(BfKey id) : base(id, Category.Hardware)
    {
    }
  }

  [Serializable]
  public class RobotIsNotReadyInfo : Info
  {
    public RobotIsNotReadyInfo(BfKey id) : base(id, Category.Hardware)
    {
    }
  }

  [Serializable]
  public class RobotRestartInfo : Info
  {
    public RobotRestartInfo(BfKey id) : base(id, Category.Hardware)
    {
    }
  }

  [Serializable]
  public class RobotSafetyInfo : Info
  {
    public RobotSafetyInfo(BfKey id, string message) : base(id, Category.Hardware)
    {
      Message = message;
    }

    public string Message { get; }
  }

  [Serializable]
  public class RobotStartedMotionInfo : Info
  {
    public RobotStartedMotionInfo(BfKey id) : base(id, Category.Hardware)
    {
    }
  }
}
