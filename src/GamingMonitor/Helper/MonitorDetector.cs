/*
 * Watches for monitor changes on a dedicated worker thread and reports detection results through
 * two events. Start launches Run, which initializes MonitorHelper, raises OnStartupDetected once
 * with the first result, then blocks on an auto-reset event. DeviceChanged signals that event only
 * while the state is Running; the worker then reinitializes MonitorHelper and raises OnDetected.
 * ChangeStatus switches between Running and Idle, and Dispose clears the loop flag, disposes the
 * event and aborts the worker.
 */
using MonitorControlLibrary;
using MonitorControlLibrary.Helper;
using System;
using System.Threading;

namespace GamingMonitor.Helper
{
    class MonitorDetector
    {
        private bool IsTrdRunning = true;
        private AutoResetEvent mResetEvnt = new AutoResetEvent(false);
        Thread TrdRun;
        private object LockObj = new object();
        private object LockStateObj = new object();
        /// <summary>
        /// Starts as Running, because Running is the enum's first member and so its default value;
        /// DeviceChanged works before any ChangeStatus call.
        /// </summary>
        private State CurState;
        #region define function delegate

        public delegate void dlg_Detected(bool isDetected);
        public event dlg_Detected OnDetected;

        public delegate void dlg_StartupDetected(bool isDetected);
        public event dlg_StartupDetected OnStartupDetected;
        #endregion

        private enum State
        {
            Running,
            Idle,
        }

        private static MonitorDetector instance;
        public static MonitorDetector  GetInstance()
        {
            if (instance == null)
            {
                instance = new MonitorDetector ();
            }
            return instance;
        }
      
        public void Start()
        {
            StartThread();
        }

        public void Dispose()
        {
            try
            {
                // Clearing the flag first lets a worker woken later leave the loop; disposing the
                // event makes its next WaitOne throw ObjectDisposedException, which Run catches.
                IsTrdRunning = false;
                if (mResetEvnt != null)
                    mResetEvnt.Dispose();
                CloseThread();
            }
            catch (Exception) { }
        }

        public void ChangeStatus(bool isRunning)
        {
            lock (LockStateObj)
            {
                if (isRunning)
                {
                    CurState = State.Running;

                }
                else
                {
                    CurState = State.Idle;
                }
            }
        }

        public void DeviceChanged()
        {
            OnDeviceChanged();
        }

        private void Run()
        {
            try
            {
                MonitorHelper.Initialize();

                bool IsDetected = MonitorHelper.IsDetected();

                if (OnStartupDetected != null)
                    OnStartupDetected(IsDetected);

                while (IsTrdRunning)
                {
                    // The event resets itself when a wait returns, so signals that arrive while
                    // the worker is busy collapse; e.g. three DeviceChanged calls during one pass
                    // lead to just one more pass.
                    mResetEvnt.WaitOne();

                    // A wake that finds the state Idle consumes the signal and goes back to
                    // waiting without querying the monitor.
                    if (CurState == State.Running)
                    {
                        MonitorHelper.Initialize();

                        // Both outcomes re-query IsDetected and raise OnDetected, so subscribers
                        // hear about every Running wake, not only those where CheckDeviceChanged
                        // returns true.
                        if (MonitorHelper.CheckDeviceChanged())
                        {
                            IsDetected = MonitorHelper.IsDetected();

                            if (OnDetected != null)
                                OnDetected(IsDetected);
                        }
                        else
                        {
                            IsDetected = MonitorHelper.IsDetected();
                            if (OnDetected != null)
                                OnDetected(IsDetected);
                        }
                    }
                }

            }
            catch (ThreadAbortException) { }
            catch (ObjectDisposedException) { }
        }

        private void OnDeviceChanged()
        {
            lock (LockObj)
            {
                if (CurState == State.Running)
                {
                    NotifyDeviceChanged();
                }
            }
        }

        private void NotifyDeviceChanged()
        {
            try
            {
                mResetEvnt.Set();
            }
            catch (ObjectDisposedException)
            {
            }
            catch
            {
            }
        }

        private void StartThread()
        {
            IsTrdRunning = true;
            TrdRun = new Thread(Run);
            // A foreground thread keeps the process alive while Run loops, so the process cannot
            // exit until Dispose ends it or Run returns.
            TrdRun.IsBackground = false;
            TrdRun.Start();
        }

        private void CloseThread()
        {
            IsTrdRunning = false;
            if (TrdRun != null)
            {
                if (TrdRun.IsAlive)
                {
                    try
                    {
                        // Exceptions from Abort are swallowed, and the finally clears the
                        // reference whether or not Abort succeeded.
                        TrdRun.Abort();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        TrdRun = null;
                        Console.WriteLine("MonitorDetector Thread Close");
                    }
                }
            }
        }

    }
}
