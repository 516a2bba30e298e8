/*
 * Serializable base of BestFitAlignment and FrameAlignment, adding nothing to Item.
 */
using System;

namespace FennoVan.Core.Data.Alignments
{
  [Serializable]
  public class Alignment : Item
  {
  }
}
