/*
 * Names reflector and tooling kinds; each enum counts from zero in order.
 */
namespace FennoVan.Core.Data.Tools.Tracker
{
  public enum ReflectorType
  {
    RRR_15,
    RRR_05,
    RRR_0875,
    BRR_15,
    BRR_05,
    TBR_05,
    SCE,
    RFI
  }

  public enum ToolingType
  {
    None,
    Flat,
    Edge,
    Pin
  }
}
