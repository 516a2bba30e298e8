namespace UI.BusinessLogic.Models
{
    /// <summary>The names of the callout templates a callout's information picks by its content.</summary>
    public enum ConditionalFmsBindings
    {
        CalloutNone,
        CalloutCriteria,
        RegionalCalloutSlim,
    }
}
