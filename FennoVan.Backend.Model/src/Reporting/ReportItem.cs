/*
 * Abstract base for report items that only forwards both constructors to VisualItem and supplies a
 * default name.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Reporting;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Reporting
{
	[TypeMapping(typeof(FennoVan.Core.Data.Reporting.ReportItem))]
	public abstract class ReportItem : VisualItem
	{
		internal ReportItem(IModelManager modelManager)
			: base(modelManager)
		{
		}

		internal ReportItem(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
		}

        /// <summary>
        /// Dimension and its subclasses override this with their own names.
        /// </summary>
        public override string DefaultName => "Report Item";
    }
}
