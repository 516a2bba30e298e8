namespace UI.Interfaces.Data
{
    /// <summary>Marks a toy view model whose toy is drawn in the graphics (callouts, CAD, cross sections, vector groups).</summary>
    public interface IAppearInGraphics
    {
    }

    /// <summary>The sub property panel a report-inputs bindable loads its items into (UI.Navigation SubMapViewModel).</summary>
    public interface ISubPanel : IPropertyMap
    {
    }
}
