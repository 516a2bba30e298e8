/*
 * Carries a command object to be executed, untyped as object.
 */
namespace GARSALIA.Backplane;

public class InstPakCommandForDoExecution : InstPak
{
    public object command;
}
