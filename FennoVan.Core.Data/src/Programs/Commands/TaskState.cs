
/*
 * Task states and continuation options; Undefined is -1, so CancelOnError is the default value.
 */
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Commands
{
  public enum TaskContinuationOption
  {
    Undefined      = -1,

    CancelOnError  =  0,
    ContinueOnError =  1
  }

  public enum TaskState
  {
    Idle,
    Executing,
    Waiting,
    Done,
    Canceled,
    Failed
  }
}
