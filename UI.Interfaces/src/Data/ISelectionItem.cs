namespace UI.Interfaces.Data
{
    /// <summary>An item that a selection manager of a panel (criteria details ...) can hold as selected.</summary>
    public interface ISelectionItem
    {
    }
}
