/*
 * Signals that point probing started or stopped, using its nested enum.
 */
namespace GARSALIA.Backplane;

public class InstPakPointProbingSignal : InstPak
{
    public enum Signal
    {
        ProbingStarted,
        ProbingStopped
    }

    public Signal signal;
}
