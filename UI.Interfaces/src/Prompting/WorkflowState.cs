namespace UI.Interfaces.Prompting
{
    /// <summary>The states a prompt workflow reports through its EventManager; Ended is the last.</summary>
    public enum WorkflowState
    {
        Started,
        StepStarted,
        StepCompleted,
        Ended
    }
}
