/*
 * System error with a fixed physical-memory message and a PopMessage override that returns true.
 */
using System;
namespace LanreFen.FennoVan.Core.StatusObjects.SystemObjects
{
  [Serializable]
  public class NotEnoughPhysicalMemoryError : SystemError
  {
    public NotEnoughPhysicalMemoryError() : base(Severity.Error) { }
    public string Message { get { return "Not enough available physical memory."; } }
    public override bool PopMessage { get { return true; } }
  }
}
