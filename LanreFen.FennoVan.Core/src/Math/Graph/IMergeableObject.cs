/*
 * Object that merges with another of type T and reports a cost.
 */
namespace LanreFen.FennoVan.Core.Math.Graph
{
    public interface IMergeableObject<T>
    {
        T Merge(T mergeableObject);
        double GetCost();
    }
}
