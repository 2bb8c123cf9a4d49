/*
 * Runs MonitorUnit lifecycle and monitor-selection requests on one background worker thread, and
 * relays MonitorUnit's initial-success and model-failure events. Start subscribes to those events,
 * creates the AutoResetEvent and starts RunInit. SettingChange and SelectMonitor store a single
 * pending request under lockObj and signal the worker only while the state is Running. Each worker
 * pass takes and clears the pending request, so only the newest request made before a wake is
 * carried out.
 */
using System;
using System.Linq;
using System.Threading;
using MonitorControlLibrary;
using static MonitorControlLibrary.MonitorFactory;

namespace UC_True_Color
{
    public class DeviceUnit
    {
        /// <summary>
        /// Initial, Release and Select are the request kinds the worker acts on; None means no
        /// request is pending, and a pass that finds it does nothing.
        /// </summary>
        public enum DeviceStatus
        {
            None = 0,
            Initial,
            Release,
            Select
        };
        /// <summary>
        /// Idle stops new signals and makes the worker skip any pass it wakes for.
        /// </summary>
        enum State
        {
            Running = 0,
            Idle = 1,
        }

        Thread TrdDll;
        private bool IsTrdRunning = true;
        /// <summary>
        /// Auto-reset, so several Set calls made before the worker waits collapse into one pass.
        /// </summary>
        private AutoResetEvent dllResetEvent;
        State CurrentState = State.Running;
        /// <summary>
        /// The pending request kind, which together with monitorIndex is guarded by lockObj.
        /// </summary>
        DeviceStatus CurrentDevStatus = DeviceStatus.None;
        /// <summary>
        /// Starts as Release, becomes Initial in monitorUnit_OnInitialDone, and goes back to
        /// Release when a worker pass begins or the model lookup fails.
        /// </summary>
        DeviceStatus dllStatus = DeviceStatus.Release;
        private readonly object lockStateObj = new object();
        int monitorIndex = 0;
        private readonly object lockObj = new object();
        MonitorUnit monitorUnit;

        public event EventHandler OnInitialDone;
        public event EventHandler OnGetModelFail;

    
        /// <summary>
        /// Trigger by MonitorDetector init event.
        /// </summary>
        public void InitFail()
        {
            if (this.OnGetModelFail != null)
            {
                this.OnGetModelFail(null, null);
            }
        }

        /// <summary>
        /// Trigger by MonitorDetector init event.
        /// </summary>
        public void InitSuccess()
        {
            if (this.OnInitialDone != null)
            {
                this.OnInitialDone(null, null);
            }
        }

        /// <summary>
        /// Must run once before any request, because it creates dllResetEvent, which
        /// OnSettingChanged and RunInit use.
        /// </summary>
        public void Start()
        {
            monitorUnit = MonitorUnit.GetInstance();
            monitorUnit.OnInitialDone += new EventHandler(this.monitorUnit_OnInitialDone);
            monitorUnit.OnGetModelFail += new EventHandler(this.monitorUnit_OnGetModelFail);
            dllResetEvent = new AutoResetEvent(false);
            StartThread();
        }
        /// <summary>
        /// Sets Release before forwarding, so OnGetModelFail handlers already see the failed
        /// status.
        /// </summary>
        private void monitorUnit_OnGetModelFail(object sender, EventArgs e)
        {
            dllStatus = DeviceStatus.Release;
            if (this.OnGetModelFail != null)
            {
                this.OnGetModelFail(null, null);
            }
        }
        /// <summary>
        /// Sets Initial before forwarding, so status checks inside OnInitialDone handlers already
        /// report Initial.
        /// </summary>
        private void monitorUnit_OnInitialDone(object sender, EventArgs e)
        {
            dllStatus = DeviceStatus.Initial;
            if (this.OnInitialDone != null)
            {
                this.OnInitialDone(null, null);
            }
        }
        public DeviceStatus GetDllStatus()
        {
            return dllStatus;
        }
        public void SettingChange(DeviceStatus status)
        {
            this.OnSettingChanged(status, 0);
        }

        public void SelectMonitor(int index)
        {
            this.OnSettingChanged(DeviceStatus.Select, index);
        }

        /// <summary>
        /// Needs Start to have run; it clears the loop flag, disposes the wait event, unhooks from
        /// MonitorUnit, releases it, and then aborts the worker.
        /// </summary>
        public void Dispose()
        {
            IsTrdRunning = false;
            dllResetEvent.Dispose();
            monitorUnit.OnInitialDone -= this.monitorUnit_OnInitialDone;
            monitorUnit.OnGetModelFail -= this.monitorUnit_OnGetModelFail;
            monitorUnit.Release();
            CloseThread();
        }
        /// <summary>
        /// Switching back to Running does not wake the worker, so a request made while Idle stays
        /// pending until a later request overwrites it and signals.
        /// </summary>
        public void ChangeStatus(bool isRunning)
        {
            lock (lockStateObj)
            {
                if (isRunning)
                {
                    CurrentState = State.Running;
                }
                else
                {
                    CurrentState = State.Idle;
                }
            }
        }

        /// <summary>
        /// RunInit calls this while it already holds lockObj; the lock is reentrant for the same
        /// thread.
        /// </summary>
        private void ClearCurrentSetting()
        {
            lock (lockObj)
            {
                monitorIndex = 0;
                CurrentDevStatus = DeviceStatus.None;
            }
        }

        /// <summary>
        /// Overwrites any request the worker has not yet taken, so only the last one before a pass
        /// is carried out; SettingChange always passes index 0.
        /// </summary>
        private void OnSettingChanged(DeviceStatus status, int index)
        {
            lock (lockObj)
            {
                try
                {
                    CurrentDevStatus = status;
                    monitorIndex = index;
                    if (CurrentState == State.Running)
                    {
                        NotifyThread();
                    }
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// ResetEvented for threads
        /// </summary>
        private void NotifyThread()
        {
            try
            {
                this.dllResetEvent.Set();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Start thread for the service
        /// </summary>
        private void StartThread()
        {
            // A background thread, so it does not keep the process alive on exit.
            IsTrdRunning = true;
            TrdDll = new Thread(RunInit);
            TrdDll.IsBackground = true;
            TrdDll.Start();
        }

        /// <summary>
        /// Close Thread
        /// </summary>
        private void CloseThread()
        {
            // Exceptions from Abort are swallowed, and TrdDll is cleared either way.
            IsTrdRunning = false;
            if (null != TrdDll && TrdDll.IsAlive)
            {
                try
                {
                    TrdDll.Abort();
                }
                catch
                {
                }
                finally
                {
                    TrdDll = null;
                }
            }
        }

        private void RunInit()
        {
            // Any exception that escapes a pass, such as one from WaitOne after Dispose, ends the
            // loop silently.
            try
            {
                while (IsTrdRunning == true)
                {
                    dllResetEvent.WaitOne();
                    // The state is read outside lockObj. The request is read and consumed by
                    // ClearCurrentSetting under it, so it runs only once and a newer one is kept.
                    if (CurrentState == State.Running)
                    {

                        // Marked Release before the request runs, so GetDllStatus reports Release
                        // until MonitorUnit signals success again.
                        dllStatus = DeviceStatus.Release;
                        DeviceStatus tmpdevStatus;
                        int tmp_monitorIndex;
                        lock (lockObj)
                        {
                            tmpdevStatus = CurrentDevStatus;
                            tmp_monitorIndex = monitorIndex;
                            ClearCurrentSetting();
                        }

                        // A request that throws is reported as a failure, and the worker goes on
                        // with the next one.
                        try
                        {
                            // Only Initial, Release and Select act; the None left by
                            // ClearCurrentSetting makes a spurious wake do nothing.
                            if (tmpdevStatus == DeviceStatus.Initial)
                            {
                                this.monitorUnit.Initialize();
                            }


                            else if (tmpdevStatus == DeviceStatus.Release)
                            {
                                this.monitorUnit.Release();
                            }

                            else if (tmpdevStatus == DeviceStatus.Select)
                            {
                                monitorUnit.InitMonitor(tmp_monitorIndex);
                            }
                        }
                        catch (Exception)
                        {
                            InitFail();
                        }
                        

                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
