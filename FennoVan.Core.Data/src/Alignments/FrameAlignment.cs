/*
 * Alignment whose only added data is the BfKey held in Frame.
 */
using System;

using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Alignments
{
  [Serializable]
  public class FrameAlignment : Alignment
  {
    public BfKey Frame { get; set; }
  }
}
