/*
 * Reports that a point was added, carrying its RMS value.
 */
namespace GARSALIA.Backplane;

public class InstPakPointWithRmsAdded : InstPak
{
    public double rms;
}
