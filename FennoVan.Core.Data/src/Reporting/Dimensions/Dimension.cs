using System;

namespace FennoVan.Core.Data.Reporting.Dimensions
{
  /// <summary>
  ///     <para>This class is the root for all Dimensions</para>
  /// </summary>
  [Serializable]
  public abstract class Dimension : ReportItem
  {
    /// <summary>
    ///     <para>Accepts the <paramref name="dimensionVisitor" /></para>
    /// </summary>
    /// <typeparam name="TResult">The type of return from the Visit(x) method.</typeparam>
    /// <param name="dimensionVisitor">The dimension visitor that will visit this Dimension.</param>
    /// <returns>If everything goes fine, the visitor will return TResult.</returns>
    public abstract TResult Accept<TResult>(IDimensionVisitor<TResult> dimensionVisitor);
  }
}
