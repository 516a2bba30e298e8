/*
 * Consumer of batches of T that can also be forced to consume.
 */
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IQueueProcessor<T>
    {
        void ProcessData(List<T> data);

        void ForceConsumption();
    }
}
