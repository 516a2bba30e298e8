/*
 * Reports a rejected measurement with its reason and an untyped payload giving details.
 */
namespace GARSALIA.Backplane;

public enum MeasurementRejectionReason
{
    RmsExceeded,
    TargetInvalid,
    OutsideOfGuideTolerance
}

public class InstPakMeasurementRejectedForReason : InstPak
{
    public MeasurementRejectionReason RejectionReason;
    public object Payload;
}
