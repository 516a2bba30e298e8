/*
 * Distinguishes the primary and the secondary frame axis.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    public enum FrameAxis
    {
        Primary,Secondary
    }
}
