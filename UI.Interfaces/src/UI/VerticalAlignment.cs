namespace UI.Interfaces.UI
{
    /// <summary>Vertical placement of an item (drawings); the numbers are those of System.Windows.VerticalAlignment.</summary>
    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2
    }
}
