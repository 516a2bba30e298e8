/*
 * Exposes one read-only flag that reports whether cloud operations are blocked.
 */
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    public interface IEntitlement
    {
        bool IsBlockingCloudOperations { get; }
    }
}
