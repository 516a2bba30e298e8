/*
 * Signals that a point scan started or stopped, using its nested enum.
 */
namespace GARSALIA.Backplane;

public class InstPakPointScanSignal : InstPak
{
    public enum Signal
    {
        ScanStarted,
        ScanStopped
    }

    public Signal signal;
}
