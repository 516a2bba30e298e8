/*
 * System error with a fixed virtual-memory message and a PopMessage override that returns true.
 */
using System;
namespace LanreFen.FennoVan.Core.StatusObjects.SystemObjects
{
  [Serializable]
  public class NotEnoughVirtualMemoryError : SystemError
  {
    public NotEnoughVirtualMemoryError() : base(Severity.Error) { }
    public string Message { get { return "Not enough available virtual memory."; } }
    public override bool PopMessage { get { return true; } }
  }
}
