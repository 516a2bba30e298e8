/*
 * Joint for linear motion. When created empty, it replaces the base limits with -4000 to 4000, and
 * its assignments keep the same velocity of 3000 and acceleration and deceleration of 10000. A
 * loaded linear joint takes every one of these values from its data item instead.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Modelling.Joints
{
    [AllowNonUniqueNameAttribute]
    [TypeMappingAttribute(typeof (Core.Data.Modelling.Joints.LinearJoint))]
    public class LinearJoint : Joint
    {
        internal LinearJoint(IModelManager modelManager)
            : base(modelManager)
        {
            // These go through the property setters, so each assignment runs Set after the base
            // constructor has built the joint and its Couplings list.
            MinLimit = -4000;
            MaxLimit = 4000;
            MaxVelocity = 3000;
            MaxAcceleration = 10000;
            MaxDeceleration = 10000;
        }

        internal LinearJoint(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => @"Linear Joint";
    }
}
