namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// Marks a toggle button whose one click already acts on every toy shown in the property
    /// panel, so a multi-selection runs its command once instead of once per toy.
    /// </summary>
    public interface IActOnAllToysInPropertyPanel
    {
    }
}
