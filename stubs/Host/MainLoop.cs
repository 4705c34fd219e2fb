// Stand-in for the phone's UI thread: one thread running a queue of work, as the app's SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Host
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        readonly Action<Exception> _crashed;
        readonly Action _idle;
        int _operations;
        long _worked;
        bool _busy;
        bool _stopped;
        TimeSpan _lastWork;

        public MainLoop(Action<Exception> crashed, Action idle)
        {
            _crashed = crashed;
            _idle = idle;
            _thread = new Thread(Run) { IsBackground = true, Name = "ui" };
            _thread.Start();
        }

        public bool IsLoopThread => Thread.CurrentThread == _thread;

        public int Operations => Volatile.Read(ref _operations);

        public long Worked => Interlocked.Read(ref _worked);

        /// <summary>
        /// The base class copies to a context that posts to the thread pool; returning this keeps
        /// copies on the loop.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// The base class ignores these calls; here they are counted for Phone.Settle.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>
        /// The delegate runs on the loop thread while the caller blocks, not on the caller's thread
        /// as in the base class.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public void Post(Action action) => Post(_ => action(), null);

        public void Invoke(Action action) => Invoke<object>(() =>
        {
            action();
            return null;
        });

        public T Invoke<T>(Func<T> func)
        {
            if (IsLoopThread)
            {
                return func();
            }
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                if (!done.Wait(TimeSpan.FromSeconds(30)))
                {
                    throw new TimeoutException("the app is not responding: its UI thread has been busy for 30 s");
                }
            }
            if (error != null)
            {
                throw new InvalidOperationException(error.Message, error);
            }
            return result;
        }

        public bool IsQuiet(TimeSpan span)
        {
            lock (_queue)
            {
                return _queue.Count == 0 && !_busy && _clock.Elapsed - _lastWork >= span;
            }
        }

        public void Stop()
        {
            lock (_queue)
            {
                _stopped = true;
                Monitor.Pulse(_queue);
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Callback, object State) work;
                lock (_queue)
                {
                    if (_queue.Count == 0 && !_stopped)
                    {
                        Monitor.Wait(_queue, 100);
                    }
                    if (_stopped)
                    {
                        return;
                    }
                    if (_queue.Count == 0)
                    {
                        work = default;
                    }
                    else
                    {
                        work = _queue.Dequeue();
                        _busy = true;
                    }
                }
                if (work.Callback == null)
                {
                    Guard(_idle);
                    continue;
                }
                Guard(() => work.Callback(work.State));
                lock (_queue)
                {
                    _busy = false;
                    _lastWork = _clock.Elapsed;
                    _worked++;
                }
            }
        }

        /// <summary>
        /// Work that throws goes to the crashed callback and the loop goes on; on a phone such an
        /// exception on the UI thread ends the app.
        /// </summary>
        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                _crashed(e);
            }
        }
    }
}
