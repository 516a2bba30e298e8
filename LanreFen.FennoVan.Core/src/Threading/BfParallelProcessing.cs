/*
 * Chooses a thread count two below the processor count but never below one: 8 processors give 6,
 * and 2 give 1.
 */
using LanreFen.FennoVan.Core.Math;
using System;

namespace LanreFen.FennoVan.Core.Threading
{
  public static class BfParallelProcessing
  {
    static BfParallelProcessing()
    {}

    public static int GetNumComputationThreads()
    {
      return BfMath.Max(1, GetNumProcessors() - 2);
    }

    public static int GetNumProcessors()
    {
      return Environment.ProcessorCount;
    }
  }
}
