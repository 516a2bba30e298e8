/*
 * Joint for rotation. Its empty-model constructor sets limits of -π to π, a maximum velocity of
 * 2π, and acceleration and deceleration of 100 times 2π. The loading constructor leaves all of
 * these to the data item.
 */
using System;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Modelling.Joints
{
    [AllowNonUniqueNameAttribute]
    [TypeMappingAttribute(typeof(Core.Data.Modelling.Joints.RotationalJoint))]
    public class RotationalJoint : Joint
    {
        internal RotationalJoint(IModelManager modelManager)
            : base(modelManager)
        {
            MinLimit = -Math.PI;
            MaxLimit = Math.PI;
            // Worked values: 2π ≈ 6.283 and 100 × 2 × π ≈ 628.32, replacing the base defaults of
            // 3000 and 10000.
            MaxVelocity = 2.0*Math.PI;
            MaxAcceleration = 100.0 * 2.0 * Math.PI;
            MaxDeceleration = 100.0 * 2.0 * Math.PI;
        }

        internal RotationalJoint(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => @"Rotational Joint";
    }
}
