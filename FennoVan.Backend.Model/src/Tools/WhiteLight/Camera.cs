/*
 * Camera item mapped to the data camera type. It adds no state beyond VisualItem and only supplies
 * a default name. WhiteLightTool creates, parents, initializes, deletes and converts these.
 */
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;

namespace FennoVan.Backend.Model.Tools.WhiteLight
{
    [TypeMapping(typeof (Core.Data.Tools.WhiteLight.Camera))]
    public class Camera : VisualItem
    {
        internal Camera(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal Camera(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Camera";
    }
}
