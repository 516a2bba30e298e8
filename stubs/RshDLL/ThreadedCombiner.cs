// Stand-in for RshDLL.ThreadedCombiner (a native companion of the Reshaper kernel, not served): reduces a set of
// items to one with a caller-given worker. Each worker thread loops: TakeBatch(n) items, combine them, PushResult
// the combined item, until TakeBatch hands back null. Written from its callers (GARSALIA.Meshing.Reshaper's GridMeshPassAccumulator).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RshDLL
{
    public class ThreadedCombiner
    {
        private readonly object gate = new object();
        private readonly List<object> pool;
        private readonly Action<object> method;
        private readonly CancellationTokenSource cancelToken;
        private int batchesOut;
        private Exception fault;

        public ThreadedCombiner(IEnumerable items, Action<object> method, CancellationTokenSource cancelToken)
        {
            pool = items.Cast<object>().ToList();
            this.method = method;
            this.cancelToken = cancelToken;
        }

        public bool IsCancelRequested()
        {
            return cancelToken?.IsCancellationRequested ?? false;
        }

        /// <summary>
        /// Runs the worker on threadCount threads and returns the one item left, or null when cancelled or empty.
        /// The first exception a worker throws is thrown here.
        /// </summary>
        public object Combine(int threadCount)
        {
            Thread[] threads = Enumerable.Range(0, Math.Max(1, threadCount)).Select(i => new Thread(Work)).ToArray();
            foreach (Thread t in threads)
            {
                t.Start();
            }
            foreach (Thread t in threads)
            {
                t.Join();
            }
            if (fault != null)
            {
                throw new AggregateException(fault);
            }
            return pool.Count == 1 && !IsCancelRequested() ? pool[0] : null;
        }

        private void Work()
        {
            try
            {
                method(this);
            }
            catch (Exception ex)
            {
                lock (gate)
                {
                    fault = fault ?? ex;
                    Monitor.PulseAll(gate);
                }
            }
        }

        /// <summary>
        /// Takes count items, waiting while other workers still hold batches whose results can fill it. Returns null
        /// once no full batch can come any more (one item or none left and none out), on cancellation or a fault.
        /// </summary>
        public List<object> TakeBatch(int count)
        {
            lock (gate)
            {
                while (pool.Count < count && batchesOut > 0 && fault == null && !IsCancelRequested())
                {
                    Monitor.Wait(gate, 50);
                }
                if (pool.Count < count || fault != null || IsCancelRequested())
                {
                    return null;
                }
                List<object> batch = pool.GetRange(0, count);
                pool.RemoveRange(0, count);
                batchesOut++;
                return batch;
            }
        }

        /// <summary>Returns a combined item to the pool; it ends the batch the calling worker took.</summary>
        public void PushResult(object item)
        {
            lock (gate)
            {
                pool.Add(item);
                batchesOut = Math.Max(0, batchesOut - 1);
                Monitor.PulseAll(gate);
            }
        }
    }
}
