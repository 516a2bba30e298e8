/*
 * Reads binary-formatted object graphs with BinaryFormatter, using a surrogate selector and a
 * binder built on ReflectionHelper.FindType. DeserializationBinderFacade maps type names that
 * appear in streams to the types that now hold that data.
 */
using GARSALIA.Core;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UI.BusinessLogic.Helpers;

namespace UI.BusinessLogic.Facade
{
    public class BinarySerializerFacade : BinarySerializer
    {
        public override TType Deserialize<TType>(Stream stream)
        {
            // The result is cast with as, so a root object that is not a TType comes back as null
            // instead of throwing.
            return new BinaryFormatter
            {
                SurrogateSelector = new SurrogateSelectorBase(),
                Binder = new DeserializationBinderFacade(ReflectionHelper.FindType)
            }.Deserialize(stream) as TType;
        }
    }

    public sealed class DeserializationBinderFacade : DeserializationBinder
    {
        public DeserializationBinderFacade(Func<string, Type> findTypeFunc) : base(findTypeFunc)
        {}

        /// <summary>
        /// Only the type name is matched and assemblyName is ignored, so a listed name maps the
        /// same way from any assembly. Both SelectedTreeNode and CubbyViewModel map to
        /// CubbyViewModel.
        /// </summary>
        protected override Type MapSpecificTypes(string assemblyName, string typeName)
        {
            switch (typeName)
            {
                case "UI.Data.ToyViewModels.ReportItemOptionsWithPageBreakToyViewModel":
                    return
                        typeof(ViewModels.Toys.ReportOptions.ReportItemOptionsPageBreakAndReportingFrameToyViewModel);
                case "UI.Graphics3D.Models.SavedCameraStateModel":
                    return
                        typeof(UI.BusinessLogic.Models.SavedCameraView);
                case "UI.Graphics3D.Models.GraphicSettings":
                    return typeof(GraphicSettings);
                case "UI.Data.ToyViewModels.VectorGraphicType":
                    return typeof(UI.Interfaces.Data.VectorGraphicType);
                case "GARSALIA.Data.Metrology.PointBehaviorSettings+ExtractionMethods":
                    return typeof(GARSALIA.Data.Metrology.PointCloudExtractionSettings.ExtractionMethods);
                case "UI.Data.Facade.Selection.SelectedTreeNode":
                    return typeof(CubbyViewModel);
                case "UI.Data.ToyViewModels.Drawings.AnnotationType":
                    return typeof(UI.Interfaces.Reports.AnnotationType);
                case "UI.Data.ToyViewModels.GroupToyViewModel":
                    return typeof(UI.BusinessLogic.ViewModels.Toys.FolderToyViewModel);
                case "UI.Data.Bindables.VectorGroupSettingsBindable":
                    return typeof(UI.BusinessLogic.Bindables.VectorGroupSettings);
                case "UI.Data.Facade.FacadeUnitsProfile":
                    return typeof(FacadeUnitsProfile);
                case "UI.Data.Facade.CubbyViewModel":
                    return typeof(CubbyViewModel);
            }

            // Names not listed here get null from this method.
            return null;
        }
    }
}
