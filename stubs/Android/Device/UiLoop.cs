// Part of the Android stand-in: the device's one UI thread (the main looper) and the count of HTTP calls in flight.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Device
{
    sealed class UiLoop : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly Thread thread;
        readonly Action<Exception> onError;
        bool busy;
        int operations;
        DateTime lastWork = DateTime.UtcNow;

        public UiLoop(Action<Exception> onError)
        {
            this.onError = onError;
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool OnThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        public void RunOrPost(Action action)
        {
            if (OnThread)
                action();
            else
                Post(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        // Async void methods started on the UI thread count as work in progress until they end.
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        // Runs the action on the UI thread and waits for it; its exception is thrown here.
        public void Invoke(Action action)
        {
            if (OnThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
                throw error;
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action action;
                lock (queue)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(queue);
                    action = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    onError(e);
                }
                lock (queue)
                {
                    busy = false;
                    lastWork = DateTime.UtcNow;
                    Monitor.PulseAll(queue);
                }
            }
        }

        // Idle: nothing queued or running for the quiet time, no HTTP call in flight and, unless the app waits on
        // a dialog, no async handler still running; bounded by the time limit.
        public bool WaitIdle(TimeSpan quiet, TimeSpan limit, Func<bool> waitingOnUser)
        {
            var end = DateTime.UtcNow + limit;
            lock (queue)
            {
                while (true)
                {
                    var now = DateTime.UtcNow;
                    if (queue.Count == 0 && !busy && HttpWatch.Pending <= 0 && now - lastWork >= quiet
                        && (Volatile.Read(ref operations) <= 0 || waitingOnUser()))
                        return true;
                    if (now >= end)
                        return false;
                    Monitor.Wait(queue, 20);
                }
            }
        }
    }

    // Counts HTTP requests in flight through the HttpClient diagnostics events (every HttpClient and HttpWebRequest raises them).
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int started;
        static int pending;

        public static int Pending => Volatile.Read(ref pending);

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0)
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref pending);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref pending);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
