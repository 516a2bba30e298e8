/*
 * One overall choice plus the three axes X, Y and Z.
 */
namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    public enum ComponentDirection
    {
        Overall,
        X,
        Y,
        Z
    }
}
