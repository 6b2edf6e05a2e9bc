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
        /// Each item removed takes back its semaphore count, so a later Dequeue waits on the empty
        /// queue. An item whose count a waiting Dequeue has already taken stays for it.
        /// </summary>
        public void Clear()
        {
            lock (_queue)
            {
                while (_queue.Count > 0 && _semaphore.WaitOne(0))
                {
                    _queue.Dequeue();
                }
            }
        }
    }
}
