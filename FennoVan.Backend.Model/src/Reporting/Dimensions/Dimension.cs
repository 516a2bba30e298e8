/*
 * Abstract base for report dimensions that gives new dimensions a white color and reacts to
 * dependency changes by scheduling a model update.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Reporting.Dimensions;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Reporting.Dimensions
{
	[TypeMapping(typeof(FennoVan.Core.Data.Reporting.Dimensions.Dimension))]
	public abstract class Dimension : ReportItem
	{
		internal Dimension(IModelManager modelManager)
			: base(modelManager)
		{
			Color = Color.White;
		}

		internal Dimension(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
		}

        public override string DefaultName => "Dimension";

        public override void Accept(IUpdateVisitor visitor)
		{
			// Here `this` has the static type Dimension, so overload resolution picks the same
			// Visit overload for every derived dimension.
			visitor.Visit(this);
		}

		internal override void OnDependencyChanged()
		{
			ModelManager.ScheduleUpdate(this);
		}
	}
}
