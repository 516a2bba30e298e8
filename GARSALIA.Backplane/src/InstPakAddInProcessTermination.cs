/*
 * Reports an add-in process exit with its exit code and process id.
 */
namespace GARSALIA.Backplane;

public class InstPakAddInProcessTermination : InstPak
{
    public int ExitCode;
    public int ProcessId;
}
