/*
 * Offers a void dirt sweep request alongside an awaitable demanded sweep.
 */
using System.Threading.Tasks;

namespace UI.Interfaces.Data {
    public interface IDirtSweepManager {
        void RequestDirtSweep();
        Task DemandDirtSweep();
    }
}
