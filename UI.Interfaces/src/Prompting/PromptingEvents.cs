namespace UI.Interfaces.Prompting
{
    /// <summary>Events of the prompting manager; Any is fired with each, LastEvent closes the list.</summary>
    public enum PromptingEvents
    {
        ActiveStateChanged,
        ActivePromptUpdated = ActiveStateChanged,
        Any,
        LastEvent
    }
}
