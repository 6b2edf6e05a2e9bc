using System.Collections.Generic;
using System.Threading;

namespace MELVOLIN.Common.Collection
{
    /// <summary>
    /// The semaphore count tracks queued items, so a reader that passes WaitOne is guaranteed an
    /// item to dequeue.
    /// </summary>
    public class BlockingQueue<T>
    {
        private Queue<T> _queue = new Queue<T>();
        private Semaphore _semaphore = new Semaphore(0, int.MaxValue);

        public int Count
        {
            get
            {
                lock (_queue)
                {
                    return _queue.Count;
                }
            }
        }

        public void Enqueue(T item)
        {
            lock (_queue)
            {
                _queue.Enqueue(item);
            }
            // Released after the lock so a woken reader does not immediately block on it.
            _semaphore.Release();
        }

        public T Dequeue()
        {
            _semaphore.WaitOne();
            lock (_queue)
            {
                return _queue.Dequeue();
            }
        }

        /// <summary>
        /// Clear leaves the semaphore count unchanged, so a later Dequeue can pass WaitOne on an
        /// empty queue and throw.
        /// </summary>
        public void Clear()
        {
            lock (_queue)
            {
                _queue.Clear();
            }
        }
    }
}
