/*
 * Builds the in-memory model of an Alrinor T-probe. The first constructor sets up a new probe with
 * a fixed start transform, one system CAD body, one T-probe face and the TPROBE device type. The
 * second constructor loads an existing probe through the AlrinorTipTool base and leaves the
 * transform, body and faces to that data.
 */
namespace FennoVan.Backend.Model.Tools.Tracker.Alrinor
{
    using System;

    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Backend.Model.Primitives;
    using FennoVan.Core.Data.Tools.Tracker.Alrinor;

    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Data;

    using TransformData = LanreFen.FennoVan.Core.Math.Transform;

    [TypeMapping(typeof(FennoVan.Core.Data.Tools.Tracker.Alrinor.AlrinorTProbe))]
    public class AlrinorTProbe : AlrinorTipTool
    {
        internal AlrinorTProbe(IModelManager modelManager)
            : base(modelManager)
        {
            Transform = TransformData.Create(0.00, 0.00, 400.00, 0.00, 0.00, -Math.PI / 2);

            // The CAD body is given the inverse of the move-and-flip placement described by the
            // two notes below, so the mesh is positioned relative to the tool's own frame.
            var primitive = ModelManager.CreateSystemCAD(SystemCadNames.Alrinor_TProbe);
            //// Move to close end of probe
            //// Rotate to flip body
            primitive.Transform = TransformData.Create(0.00, -43.25, -81.50, Math.PI / 2, Math.PI, 0.00).Inverse();
            Primitives.Add(primitive);

            Faces.Add(FaceFactory.CreateTProbeFace(modelManager));
            DeviceType = DeviceType.TPROBE;
        }

        internal AlrinorTProbe(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "TProbe";
    }
}
