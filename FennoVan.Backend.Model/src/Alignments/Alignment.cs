/*
 * Abstract model item for alignments. On deletion it detaches itself from a parent VisualItem, and
 * on any dependency change it asks the model manager to schedule an update of itself.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Alignments;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Alignments
{
    [TypeMapping(typeof(Core.Data.Alignments.Alignment))]
    public abstract class Alignment : Item
    {
        internal Alignment(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal Alignment(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName  => "Alignment";

        protected override void OnDeleting()
        {
            // Clear the parent's link first so the VisualItem does not keep pointing at an
            // alignment being deleted.
            if (Parent is VisualItem visualItem)
                visualItem.Alignment = null;
            base.OnDeleting();
        }

        internal override void OnDependencyChanged()
        {
            ModelManager.ScheduleUpdate(this);
        }
    }
}
