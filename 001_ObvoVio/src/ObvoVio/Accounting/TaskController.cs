/*
 * Runs a supplied Func<int> on a background task and signals through a manual-reset event when it
 * ends. Start sets StartedEvent, then launches an outer task that starts the function task, waits
 * for it, and sets CompletedEvent whatever the outcome, unless Reset has replaced its run. Reset
 * cancels the current token source, makes a new one, and clears both events so the next Start runs
 * the function again. WaitTask bundles Start with a bounded wait on CompletedEvent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObvoVio.Accounting
{
    public class TaskController : IDisposable
    {
        /// <summary>
        /// Used as a flag: once set, Start returns at once until Reset clears it.
        /// </summary>
        private readonly ManualResetEvent StartedEvent = new ManualResetEvent(false);
        public readonly ManualResetEvent CompletedEvent = new ManualResetEvent(false);
        public int WaitTimeoutMilliseconds = 300000;


        private readonly string Label;
        private readonly Func<int> Function;
        private CancellationTokenSource TaskControllerCancelSource;
        private Task<int> ControllerTask;
        
        public TaskController(Func<int> function, string label)
        {
            this.Function = function;
            this.Label = label;
            // Creates the first CancellationTokenSource, which Start needs for its token.
            Reset();
        }

        private bool IsStarted
        {
            get
            {
                try
                {
                    // A zero timeout tests the event without blocking; any exception reads as not
                    // started.
                    return StartedEvent.WaitOne(0);
                }
                catch (Exception) { return false; }
            }
        }

        public bool IsCompleted
        {
            get
            {
                try
                {
                    return CompletedEvent.WaitOne(0);
                }
                catch (Exception) { return false; }
            }
        }

        
        public void Start()
        {
            // The lock lets only one of several callers at once launch the function.
            lock (StartedEvent)
            {
                if (IsStarted)
                    return;
                StartedEvent.Set();
            }
            CancellationTokenSource runCancelSource = TaskControllerCancelSource;
            
            // The token only stops the task if it is cancelled before the task starts; a running
            // function keeps running.
            Task<int> functionTask = new Task<int>(() =>
            {
                int code = 0;
                try
                {
                    code = this.Function.Invoke();
                }
                catch (Exception)
                { }
                return code;
            }, TaskControllerCancelSource.Token);

            ControllerTask = new Task<int>(() =>
            {
                try
                {
                    // If the token is already cancelled, Start throws, and the catch still lets
                    // CompletedEvent be set.
                    functionTask.Start();
                    functionTask.Wait();
                }
                catch (Exception)
                { }
                // Set after success, failure or cancellation, so waiters are always released; a
                // run that Reset replaced leaves the event to the new run.
                if (runCancelSource == TaskControllerCancelSource)
                    this.CompletedEvent.Set();
                return 0;
            });
            ControllerTask.Start();
        }

        public Task WaitTask
        {
            get
            {
                // A new task on every read, returned unstarted: nothing runs until the caller
                // starts it, and the wait does not report whether it timed out.
                return new Task(() =>
                {
                    try
                    {
                        Start();
                        this.CompletedEvent.WaitOne(WaitTimeoutMilliseconds);
                    }
                    catch (Exception) { }
                });
            }
        }


        public void Reset()
        {
            TaskControllerCancelSource?.Cancel();
            TaskControllerCancelSource = new CancellationTokenSource();
            // Clearing StartedEvent is what lets Start run the function again.
            StartedEvent.Reset();
            CompletedEvent.Reset();
        }

        public void Stop()
        {
            try
            {
                TaskControllerCancelSource?.Cancel();
            }
            catch { }
        }
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only a finished task can be disposed.
                    if (ControllerTask != null && ControllerTask.IsCompleted)
                        ControllerTask.Dispose();
                    TaskControllerCancelSource.Dispose();
                    StartedEvent.Dispose();
                    CompletedEvent.Dispose();
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
