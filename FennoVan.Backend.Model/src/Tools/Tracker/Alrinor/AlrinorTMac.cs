using System;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Tools.Tracker.Alrinor
{
    /// <summary>
    /// Alrinor T-Mac model class. Contains the primitives and faces appropriate for this type
    /// </summary>
    [TypeMapping(typeof(Core.Data.Tools.Tracker.Alrinor.AlrinorTMac))]
    public class AlrinorTMac : AlrinorTipTool
    {
        /// <summary>
        /// Creates a new T-Mac with default pose, CAD and face; the converting constructor below
        /// takes all of these from the stored item instead.
        /// </summary>
        internal AlrinorTMac(IModelManager modelManager) : base(modelManager)
        {
            // Default tool pose: 400 along Z and turned -PI / 2 about the third rotation axis.
            Transform = Transform.Create(0, 0, 400, 0, 0, -Math.PI / 2.0);

            // 1 System CAD for the TMac I 
            Primitives.Add(
                ModelManager.CreateSystemCAD(SystemCadNames
                    .Alrinor_TMac_I));

            // 1 Face reflector
            Faces.Add(FaceFactory.CreateTMacIFace(modelManager));
            DeviceType = DeviceType.TMAC;
        }

        /// <summary>
        /// Restores the tool from stored data; faces and primitives come from the base conversion,
        /// not from FaceFactory.
        /// </summary>
        internal AlrinorTMac(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
        }

        /// <inheritdoc />
        public override string DefaultName => "TMac";
    }
}
