namespace UI.BusinessLogic.Mapping
{
    /// <summary>The styles a property-panel container can ask for (ContainerDetail.PreferedStyle holds the name).</summary>
    public enum PreferedStyle
    {
        GroupBoxExpander,
        GroupBoxExpanderNoPadding,
        NoExpander,
    }
}
