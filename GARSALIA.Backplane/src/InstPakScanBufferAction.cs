/*
 * Asks for the scan buffer to be committed to the building or cleared.
 */
namespace GARSALIA.Backplane;

public class InstPakScanBufferAction : InstPak
{
    public enum Operation
    {
        CommitToBuilding,
        Clear
    }

    public Operation operation;
}
