/*
 * Two seed sources for new offset planes, valued 0 and 1.
 */
namespace UI.BusinessLogic.ViewModels
{
    public enum MakeNewOffsetPlanesSeedOptions
    {
        FromWorkingFrame = 0,
        FromCAD = 1,
    }
}
