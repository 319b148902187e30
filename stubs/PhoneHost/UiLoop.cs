// Stand-in for the phone platform: its single UI thread, a queue that the commands, main-thread calls
// and await continuations run on. It counts async void operations so that a command ends only when
// they are done or an alert waits for an answer.
namespace SOLNONEX.Firearm.PhoneHost
{
    public class UiLoop : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        private readonly int _threadId = Environment.CurrentManagedThreadId;
        private int _outstanding;

        public bool IsUiThread => Environment.CurrentManagedThreadId == _threadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
                Monitor.PulseAll(_queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref _outstanding);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _outstanding);
            lock (_queue)
                Monitor.PulseAll(_queue);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs queued work, calling afterEach after every item, until the queue is empty and no
        /// operation is outstanding or stop() says to stop. Waits for posted work in between.
        /// </summary>
        public void RunUntilIdle(Action afterEach, Func<bool> stop, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                afterEach();
                (SendOrPostCallback Callback, object State) item;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        if (Volatile.Read(ref _outstanding) <= 0 || stop())
                            return;
                        var left = deadline - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                            throw new TimeoutException("the app did not finish its work in " + timeout);
                        Monitor.Wait(_queue, left);
                        continue;
                    }
                    item = _queue.Dequeue();
                }
                item.Callback(item.State);
            }
        }
    }
}
