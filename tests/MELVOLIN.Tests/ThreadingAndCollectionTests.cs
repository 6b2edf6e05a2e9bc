/*
 * Checks the order and signalling of the threading helpers and the batched change notices of the
 * observable collections. The threading tests hold work open with events so that one step happens
 * while another is still running. Each wait has a five-second bound, so a broken helper fails the
 * test instead of hanging it.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using MELVOLIN.Common.Collection;
using MELVOLIN.Common.Framework;
using MELVOLIN.Common.Threading;
using Xunit;

namespace MELVOLIN.Tests
{
    public class ThreadingAndCollectionTests
    {
        [Fact]
        public void CancellationTaskRunsAContinuationAfterTheRunningWork()
        {
            var order = new List<string>();
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            // The first action signals that it has started and then waits for release, so Continue
            // is called while it still runs. The list is locked because the actions run on other
            // threads.
            var task = CancellationTask.StartNew(_ => { started.Set(); release.Wait(); lock (order) order.Add((string)_); }, "first");
            Assert.True(started.Wait(5000));
            task.Continue(_ => { lock (order) order.Add((string)_); done.Set(); }, "second");

            release.Set();
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { "first", "second" }, order);
        }

        [Fact]
        public void BlockingQueueDequeueWaitsForAnItem()
        {
            var queue = new BlockingQueue<int>();
            var reader = Task.Run(() => queue.Dequeue());
            // Still waiting after 100 ms shows that Dequeue blocks on an empty queue.
            Assert.False(reader.Wait(100));

            queue.Enqueue(5);
            Assert.True(reader.Wait(5000));
            Assert.Equal(5, reader.Result);
            Assert.Equal(0, queue.Count);

            queue.Enqueue(6);
            // Clear drops the 6, so the next Dequeue must wait for the 7.
            queue.Clear();
            var late = Task.Run(() => queue.Dequeue());
            Assert.False(late.Wait(100));
            queue.Enqueue(7);
            Assert.Equal(7, late.Result);
        }

        [Fact]
        public void LazyCollectionSendsOneResetForABatch()
        {
            var collection = new LazyNotifyObservableCollection<int>();
            var actions = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (s, e) => actions.Add(e.Action);

            using (collection.BeginEdit())
            {
                // Nested BeginEdit calls hand back the open edit, and only leaving the outer using
                // ends the batch. So the two adds give one Reset, and the add after it gives a
                // normal Add.
                Assert.Same(collection.BeginEdit(), collection.BeginEdit());
                collection.Add(1);
                collection.Add(2);
            }
            collection.Add(3);

            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add }, actions.ToArray());
            Assert.Equal(new[] { 1, 2, 3 }, collection);
        }

        [Fact]
        public void SelectionAddsARangeWithOneResetAndKeepsOneSelectedItem()
        {
            var selection = new Selection<string>();
            var actions = new List<NotifyCollectionChangedAction>();
            selection.CollectionChanged += (s, e) => actions.Add(e.Action);

            selection.AddRange(new[] { "a", "b" });
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions.ToArray());
            // AddRange selects the first item it added.
            Assert.Equal("a", selection.SelectedItem);

            // Setting an item that is not in the collection leaves it as the only content.
            selection.SelectedItem = "c";
            Assert.Equal(new[] { "c" }, selection);
        }
    }
}
