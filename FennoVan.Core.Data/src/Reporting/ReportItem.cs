using System;

namespace FennoVan.Core.Data.Reporting
{
    /// <summary>
    ///     <para>This class is the basic item for all report entries.</para>
    /// </summary>
    [Serializable]
    public class ReportItem : VisualItem
    {
    }
}
