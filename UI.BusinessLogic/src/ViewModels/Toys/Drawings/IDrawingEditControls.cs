namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    /// <summary>A drawing item's view that has editing controls, shown only while the item is edited.</summary>
    public interface IDrawingEditControls
    {
        void SetControlsVisibility(bool visible);
    }
}
