/*
 * Stands for a selection of several checks in a list. It still wraps one check but displays the
 * multiple-values watermark as its label and name.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;

namespace UI.BusinessLogic.Bindables.Components
{
    public class MultiGDTCheckWrapperItem : GDTCheckWrapperItem
    {
        public MultiGDTCheckWrapperItem(GDTCheckToy checkToy) : base(checkToy)
        {
        }

        public override char GDTLabel => DisplayProperty.MultipleWatermarkChar;

        public override string Name => DisplayProperty.MultipleWatermark;
    }
}
