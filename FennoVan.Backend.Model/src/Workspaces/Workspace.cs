/*
 * Models a workspace item drawn on the workspace graphic layer, with no state of its own beyond
 * the base visual item.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Workspaces
{
    [TypeMappingAttribute(typeof(FennoVan.Core.Data.Workspaces.Workspace))]
    public class Workspace : VisualItem
    {
        internal Workspace(IModelManager modelManager) : base(modelManager)
        {
        }

        internal Workspace(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName { get { return "Workspace"; } }

        /// <summary>
        /// Takes the first primitive of any kind, unlike Feature.Nominal, which checks IsNominal.
        /// The result is null when the list is empty or its first entry is not a Primitive.
        /// </summary>
        public Primitive Nominal => Primitives.FirstOrDefault() as Primitive;

        public override GraphicLayer Layer
        {
            get { return GraphicLayer.Workspace; }
        }
    }
}
