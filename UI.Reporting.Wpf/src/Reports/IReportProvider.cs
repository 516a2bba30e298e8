using System.Collections.Generic;

namespace UI.Reporting.Reports
{
    /// <summary>
    /// Makes the report elements for one toy: GenerateReportItems places them on the generator's
    /// pages, GetProviderElements returns them for a drawing table, CleanUp lets them go.
    /// </summary>
    public interface IReportProvider
    {
        void GenerateReportItems();
        void CleanUp();
        List<object> GetProviderElements();
    }
}
