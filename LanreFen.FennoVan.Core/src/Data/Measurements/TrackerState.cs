namespace LanreFen.FennoVan.Core.Data.Measurements
{
    /// <summary>
    /// The states run roughly from unlocked to measuring; LockedNotReadyToMeasure is only used in
    /// stream measurement.
    /// </summary>
    public enum TrackerState
    {
        // Laser is not locked on a target
        NotLocked,
        // Laser is locked, but it's not stable enough
        WaitingForStable,
        // Laser is ready to measure, but is waiting for the robot to MOVE
        WaitingForMove,

        // laser is locked on a target - in stable range if specified
        Locked,
        
        //used in the measurement stream 
        LockedNotReadyToMeasure,
        
        // Laser is measuring
        Measuring
    }
}
