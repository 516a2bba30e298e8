/*
 * Planning infos with an optional key and message; StraightPathValidInfo keys the info by a
 * machine. Message is a public readonly field, set once in the constructor.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects.PlanningInfos
{
  [Serializable]
  public class PlanningInfo : Info
  {
    public readonly string Message;

    public PlanningInfo(BfKey objectKey = null, string message = null) : base(objectKey, Category.Planning)
    {
      Message = message;
    }
  }

  [Serializable]
  public class StraightPathValidInfo : PlanningInfo
  {
    public StraightPathValidInfo(BfKey machine, string message = null) : base(machine, message)
    {
    }
  }
}
