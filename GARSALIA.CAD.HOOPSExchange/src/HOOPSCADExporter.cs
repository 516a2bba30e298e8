namespace GARSALIA.CAD.HOOPSExchange
{
    using GARSALIA.CAD;
    using GARSALIA.Core;
    using JalriLor;
    using System.Collections.Generic;
    using System.Composition;
    using GARSALIA.Logging;

    [Export(typeof(ICADExporter))]
    [Shared]
    class HOOPSCADExporter : ICADExporter
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSCADExporter");

        /// <summary>
        /// The list of formats comes straight from the interop layer.
        /// </summary>
        public List<ExportFormatType> GetSupportedCADExportFormats()
        {
            return Operations.GetSupportedCADExportFormats();
        }


        /// <summary>
        /// Exports a selection of CAD models to a 'single' 3D file
        /// </summary>
        /// <param name="filePath">the file path where the new file will be created</param>
        /// <param name="sourceUnits">the units of the selected items</param>
        /// <param name="exportBundle">the list of selected items to be exported</param>
        /// <param name="exportUnits">the units of the newly exported file</param>
        public void ExportToCADFile(string filePath, UnitsProfile sourceUnits, ExportBundle exportBundle, UnitsProfile exportUnits)
        {
            // A null or empty bundle exports nothing, and no file is written.
            if (exportBundle == null || !exportBundle.Items.HasElements())
            {
                return;
            }
            else
            {
                // Replaces each CAD item in place with an HOOPS item carrying the Exchange entity
                // pointer the interop export needs; items without an HPS model or pointer stay
                // unchanged.
                for (int i = 0; i < exportBundle.Items.Count; i++)
                {
                    var item = exportBundle.Items[i];
                    if (item is ExportItemCAD itemCad)
                    {
                        var cadModel = itemCad.Model.CADModelImpl as HPS.CADModel;
                        if (cadModel == null)
                        {
                            continue;
                        }

                        var ptr = new HPS.Exchange.CADModel(cadModel)?.GetExchangeEntity() ?? System.IntPtr.Zero;
                        if (ptr.Equals(System.IntPtr.Zero))
                        {
                            continue;
                        }

                        var newItem = new ExportItemCADHOOPS();
                        newItem.Name = item.Name;
                        newItem.Model = itemCad.Model;
                        newItem.ModelPtr = ptr;
                        exportBundle.Items[i] = newItem;
                    }
                }
            }
            // Runs with the rewritten bundle, so the caller's bundle is changed by this call.
            Operations.ExportToCADFile(filePath, sourceUnits, exportBundle, exportUnits);
        }
    }
}
