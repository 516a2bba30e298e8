/*
 * Signals scanner power changes and scan start or stop in one enum.
 */
namespace GARSALIA.Backplane;

public class InstPakScanSignal : InstPak
{
    public enum Signal
    {
        ScannerOn,
        ScannerOff,
        ScanStarted,
        ScanStopped
    }

    public Signal signal;
}
