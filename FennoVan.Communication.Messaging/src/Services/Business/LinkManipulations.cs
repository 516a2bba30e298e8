/*
 * Eight link manipulation kinds, from adding a flange to assigning joints and offsets.
 */
namespace FennoVan.Communication.Messaging.Services.Business
{
    public enum LinkManipulations
    {
        AddFlange,
        AddLink,
        InsertLink,
        AssignLinearJoint,
        AssignRotationalJoint,
        UnassignJoint,
        AssignDHOffset,
        AssignTransformOffset,
    }
}
