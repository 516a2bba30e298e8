/*
 * Projector item mapped to the data projector type. It adds no state beyond VisualItem and only
 * supplies a default name. WhiteLightTool creates one per tool and carries it through
 * initialization, deletion and conversion.
 */
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;

namespace FennoVan.Backend.Model.Tools.WhiteLight
{
    [TypeMapping(typeof (Core.Data.Tools.WhiteLight.Projector))]
    public class Projector : VisualItem
    {
        internal Projector(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal Projector(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Projector";
    }
}
