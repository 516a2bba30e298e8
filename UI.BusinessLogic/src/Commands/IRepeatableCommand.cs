namespace UI.BusinessLogic.Commands
{
    /// <summary>Marks a command the user may run again as it was (e.g. adding another alignment of the same kind).</summary>
    public interface IRepeatableCommand
    {
    }
}
