/*
 * Finite difference schemes: forward, two-point centered and five-point centered.
 */
namespace LanreFen.FennoVan.Core.Math.Solver
{
    public enum DifferentiationMethod
    {
        Forward,
        CenteredTwo,
        CenteredFive
    }
}
