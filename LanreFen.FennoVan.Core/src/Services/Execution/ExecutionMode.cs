/*
 * Selects between stepping through execution and running it continuously.
 */
namespace LanreFen.FennoVan.Core.Services.Execution
{
    public enum ExecutionMode
    {
        StepThrough,
        Run
    }
}
