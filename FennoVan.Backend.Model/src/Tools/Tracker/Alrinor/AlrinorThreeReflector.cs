namespace FennoVan.Backend.Model.Tools.Tracker.Alrinor
{
    using System;

    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Tools.Tracker.Alrinor;

    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Data;

    using TransformData = LanreFen.FennoVan.Core.Math.Transform;

    /// <summary>
    /// Three-reflector target: builds three reflector faces with indices 0 to 2 and sets the
    /// Alrinor tracker device type.
    /// </summary>
    [TypeMapping(typeof(FennoVan.Core.Data.Tools.Tracker.Alrinor.AlrinorThreeReflector))]
    public class AlrinorThreeReflector: TrackerTool
    {
        internal AlrinorThreeReflector(IModelManager modelManager)
            : base(modelManager)
        {
            // The same start transform as AlrinorTProbe: 400 along Z and a -90 degree turn about
            // Z.
            Transform = TransformData.Create(0.00, 0.00, 400.00, 0.00, 0.00, -Math.PI / 2);
            Faces.Add(FaceFactory.CreateReflectorFace(modelManager, 0));
            Faces.Add(FaceFactory.CreateReflectorFace(modelManager, 1));
            Faces.Add(FaceFactory.CreateReflectorFace(modelManager, 2));
            DeviceType = DeviceType.TrackerAlrinor;
        }

        /// <summary>
        /// Faces and the device type come from the data object, not from the defaults set above.
        /// </summary>
        internal AlrinorThreeReflector(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Three Reflectors";
    }
}
