namespace FennoVan.Backend.Common.Controller.States
{
    /// <summary>
    /// State of a tool as reported by its controller.
    /// </summary>
    public interface IToolState
    {
    }
}
