/*
 * Applies a requested picture mode to one monitor through MonitorUnit on a dedicated foreground
 * worker thread, and maps modes read back from the monitor to selection indexes. Callers set
 * MonitorIndex, Mode and MonitorTypeCmd and then call DeviceChanged, which signals the worker only
 * while the state is Running. The worker reads those properties when it wakes, picks a command by
 * MonitorTypeCmd, and raises OnCmdFinished after writing. The two GetScarleMode overloads run on
 * the caller's thread, read the current game mode and translate it through a table chosen by Type.
 * Start must run once to create the worker, and Dispose ends it.
 */
using CS_CommonAPI;
using MonitorControlLibrary;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using static MonitorControlLibrary.MonitorFactory;

namespace UC_True_Color
{
    public class SendMonitorCmd
    {
        public delegate void dlg_OnCmdFinished(bool isCmdFinished);
        /// <summary>
        /// Raised with true on the worker thread after each pass that reaches its end; a pass that
        /// stops early because a status read returned a negative value raises nothing.
        /// </summary>
        public event dlg_OnCmdFinished OnCmdFinished;
        /// <summary>
        /// A foreground thread, created by Start and cleared by CloseThread.
        /// </summary>
        public     Thread TrdRun;
        enum State
        {
            Running = 0,
            Idle = 1,
        }

        /// <summary>
        /// Idle makes DeviceChanged send no signal, so requests made while Idle are not queued; the
        /// properties keep their values for the next DeviceChanged.
        /// </summary>
        private State CurState = State.Running;

        private bool IsTrdRunning = true;
        /// <summary>
        /// Auto-reset, so several DeviceChanged calls made before the worker waits produce one pass
        /// that uses the properties' latest values.
        /// </summary>
        private AutoResetEvent mResetEvnt = new AutoResetEvent(false);
        private object LockObj = new object();
        private object LockStateObj = new object();
        private static SendMonitorCmd instance;
        MonitorControlLibrary.MonitorUnit monitorUnit;

        /// <summary>
        /// A device index, passed straight to MonitorUnit without translation.
        /// </summary>
        public int MonitorIndex
        {
            get; set;
        }
        /// <summary>
        /// The requested mode; how it is mapped depends on MonitorTypeCmd, as Run shows.
        /// </summary>
        public int Mode { get; set; }
        public short MonitorTypeCmd { get; set; } = 0;// 0:Normal Type; 1:Scarlet Type; 2:Scarlet Updater

        /// <summary>
        /// Returns the shared instance and creates it on the first call; Start is still needed
        /// before any command runs.
        /// </summary>
        public static SendMonitorCmd GetInstance()
        {
            if (instance == null)
            {
                instance = new SendMonitorCmd();
            }
            return instance;
        }
        public void Start()
        {

            StartThread();

        }
        /// <summary>
        /// Clears the loop flag, disposes the wait event and aborts the worker, swallowing
        /// exceptions; a later WaitOne on the disposed event throws ObjectDisposedException, which
        /// Run catches, and the thread then ends.
        /// </summary>
        public void Dispose()
        {
            try
            {
                IsTrdRunning = false;
                mResetEvnt?.Dispose();
                CloseThread();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Only gates signalling and the worker's own check; switching to Running does not replay a
        /// request that was dropped while Idle.
        /// </summary>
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
        /// <summary>
        /// Call this after setting MonitorIndex, Mode and MonitorTypeCmd, because the worker reads
        /// them when it wakes, not when this method is called.
        /// </summary>
        public void DeviceChanged()
        {
            OnDeviceChanged();
        }
        /// <summary>
        /// Main Function for send command
        /// </summary>
        private void Run()
        {
            int ret = 0;
            try
            {
                // Fetched when the worker starts.
                monitorUnit = MonitorControlLibrary.MonitorUnit.GetInstance();
                while (IsTrdRunning)
                {
                    mResetEvnt.WaitOne();

                    // Checked after waking, so a signal sent just before the state turned Idle is
                    // skipped.
                    if (CurState == State.Running)
                    {
                        int returnValue = 0;
                        // Mode is written as the raw value, and only when it differs from the
                        // value the monitor reports; when the two are equal nothing is written,
                        // but OnCmdFinished still fires.
                        if (MonitorTypeCmd == 1)// Type Scarlet
                        {
                            monitorUnit.GetMonitorStatus(CommandType.GetScarleMode, MonitorIndex, out returnValue);
                            // A negative reading counts as a failed read, so the pass ends without
                            // writing and without raising OnCmdFinished; the same check guards the
                            // SRGB and true-colour reads below.
                            if (returnValue < 0)
                            {
                                continue;
                            }
                            if (Mode != returnValue)
                            {
                                monitorUnit.SettingChanged(CommandType.GetScarleMode, Mode, MonitorIndex);
                            }
                        }
                        else if (MonitorTypeCmd == 2)// Type Scarlet Update
                        {
                            // Maps Mode 0–8 to E_Scarlet values and any other Mode to Auto; this
                            // branch writes without reading the current value first, so it never
                            // ends a pass early.
                            ret = 0;
                            switch (Mode)
                            {
                                case 0:
                                    ret = (int)MonitorFactory.E_Scarlet.Auto;
                                    break;
                                case 1:
                                    ret = (int)MonitorFactory.E_Scarlet.Racing;
                                    break;
                                case 2:
                                    ret = (int)MonitorFactory.E_Scarlet.RTS;
                                    break;
                                case 3:
                                    ret = (int)MonitorFactory.E_Scarlet.FPS;
                                    break;
                                case 4:
                                    ret = (int)MonitorFactory.E_Scarlet.Gamer2;
                                    break;
                                case 5:
                                    ret = (int)MonitorFactory.E_Scarlet.Gamer3;
                                    break;
                                case 6:
                                    ret = (int)MonitorFactory.E_Scarlet.Gamer4;
                                    break;
                                case 7:
                                    ret = (int)MonitorFactory.E_Scarlet.Gamers_Online1;
                                    break;
                                case 8:
                                    ret = (int)MonitorFactory.E_Scarlet.Gamers_Online2;
                                    break;
                                default:
                                    ret = (int)MonitorFactory.E_Scarlet.Auto;
                                    break;
                            }

                            monitorUnit.SettingChanged(CommandType.GetScarleMode, ret, MonitorIndex);
                        }
                        else
                        {
                            // Maps Mode to the value to write; Mode 0, 6, 7 and any unlisted value
                            // leave ret at 0.
                            ret = 0;
                            switch (Mode)
                            {
                                case 1:
                                    ret = 5;
                                    break;
                                case 2:
                                    ret = 6;
                                    break;
                                case 3:
                                    ret = 4;
                                    break;
                                case 4:
                                    ret = 2;
                                    break;
                                case 5:
                                    ret = 3;
                                    break;
                                case 8:
                                    ret = 1;
                                    break;
                                case 9:
                                    ret = 1;
                                    break;
                                case 10:
                                    ret = 2;
                                    break;
                                case 11:
                                    ret = 3;
                                    break;
                                case 12:
                                    ret = 4;
                                    break;
                                default:
                                    break;
                            }

                            // Mode 0 and Mode 9 or above go to the SRGB command, and Modes 1–8 go
                            // to the true-colour command. For example, Mode 3 writes 4 with
                            // GetTrueColor, Mode 10 writes 2 with GetSRGB, and Mode 8 writes 1
                            // with GetTrueColor.
                            if ((Mode >= 9) || (Mode == 0))
                            {
                                // The current value is read only to check for a negative result
                                // and is not compared with ret, so the write always follows a
                                // valid read.
                                monitorUnit.GetMonitorStatus(CommandType.GetSRGB, MonitorIndex, out returnValue);
                                if (returnValue < 0)
                                {
                                    continue;
                                }
                                monitorUnit.SettingChanged(CommandType.GetSRGB, ret, MonitorIndex);
                            }
                            else
                            {
                                monitorUnit.GetMonitorStatus(CommandType.GetTrueColor, MonitorIndex, out returnValue);
                                if (returnValue < 0)
                                {
                                    continue;
                                }
                                monitorUnit.SettingChanged(CommandType.GetTrueColor, ret, MonitorIndex);
                            }
                        }
                        if (OnCmdFinished != null)
                        {
                            OnCmdFinished(true);
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (ObjectDisposedException e) { }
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

        /// <summary>
        /// ObjectDisposedException after Dispose is ignored, so a DeviceChanged call made then does
        /// nothing.
        /// </summary>
        private void NotifyDeviceChanged()
        {
            try
            {
                this.mResetEvnt.Set();
            }
            catch (ObjectDisposedException) { }
            catch (Exception e) { }
        }

        /// <summary>
        /// Get Scarlet Mode for update 2023/09/08
        /// </summary>
        public int GetScarleMode(short Type)
        {
            // Reads GetGameMode for MonitorIndex on the caller's thread and maps the reading
            // through the table chosen by Type: 3 and 2 use E_Scarlet tables and 1 uses E_SRGB,
            // while any other Type, or any reading the chosen table does not list, returns 0. For
            // example, Type 3 with a Racing reading returns 9, Type 2 with Gamer2 returns 3, and
            // Type 1 with DCI_P3 returns 3.
            int ret = 0;
            int i = 0;
            // Fetched here as well because this method can be called before the worker has set the
            // field.
            monitorUnit = MonitorControlLibrary.MonitorUnit.GetInstance();
            monitorUnit.GetMonitorStatus(CommandType.GetGameMode, MonitorIndex, out ret);
            if (Type == 3)// Scarlet Updater
            {
                // Gamers_Online4 has no entry in this table, so that reading returns 0.
                switch (ret)
                {
                    case (int)MonitorFactory.E_Scarlet.Auto:
                        i = 0;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Racing:
                        i = 9;
                        break;
                    case (int)MonitorFactory.E_Scarlet.RTS:
                        i = 10;
                        break;
                    case (int)MonitorFactory.E_Scarlet.FPS:
                        i = 11;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer1:
                        i = 12;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer2:
                        i = 8;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer3:
                        i = 4;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer4:
                        i = 5;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online1:
                        i = 3;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online2:
                        i = 1;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online3:
                        i = 2;
                        break;
                    default:
                        i = 0;
                        break;
                }
            }
            else if (Type == 2)// Scarlet
            {
                // This table has no entries for Racing, RTS, FPS or Gamer1, so those readings
                // return 0, the same as Auto.
                switch (ret)
                {
                    case (int)MonitorFactory.E_Scarlet.Auto:
                        i = 0;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer2:
                        i = 3;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer3:
                        i = 1;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer4:
                        i = 2;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online1:
                        i = 8;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online2:
                        i = 4;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online3:
                        i = 5;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online4:
                        i = 6;
                        break;
                    default:
                        i = 0;
                        break;
                }
            }
            else if (Type == 1)// SRGB
            {
                // Here the GetGameMode reading is compared with E_SRGB values.
                switch (ret)
                {
                    case (int)E_SRGB.REDEYE_PROTECTION:
                        i = 0;
                        break;
                    case (int)E_SRGB.STANDRRD:
                        i = 1;
                        break;
                    case (int)E_SRGB.MOVIE:
                        i = 2;
                        break;
                    case (int)E_SRGB.DCI_P3:
                        i = 3;
                        break;
                    case (int)E_SRGB.ADOBE_RGB:
                        i = 4;
                        break;
                    case (int)E_SRGB.COMFORT_VIEW:
                        i = 5;
                        break;
                    case (int)E_SRGB.GAME:
                        i = 6;
                        break;
                    case (int)E_SRGB.REC_709:
                        i = 7;
                        break;
                    case (int)E_SRGB.DISPLAYP3:
                        i = 8;
                        break;
                    default:
                        i = 0;
                        break;
                }
            }
            return i;
        }
        /// <summary>
        /// Get Scarlet Mode for update 2023/12/18, MPG 271QRX QD OLED
        /// </summary>
        public int GetScarleMode(short Type, bool isSupport_NB_TC)
        {
            // Uses the same tables as GetScarleMode(short). When isSupport_NB_TC is true the read
            // uses the previous device index, so MonitorIndex 2 reads device 1, while MonitorIndex
            // 0 still reads device 0.
            int ret = 0;
            int i = 0;
            monitorUnit = MonitorControlLibrary.MonitorUnit.GetInstance();
            if (isSupport_NB_TC)
            {
                if (MonitorIndex > 0)
                {
                    monitorUnit.GetMonitorStatus(CommandType.GetGameMode, MonitorIndex - 1, out ret);
                }
                else
                {
                    monitorUnit.GetMonitorStatus(CommandType.GetGameMode, MonitorIndex, out ret);
                }
            }
            else
            {
                monitorUnit.GetMonitorStatus(CommandType.GetGameMode, MonitorIndex, out ret);
            }
            // From here the code matches the single-argument overload, so a change to one table
            // needs the same change in the other.
            if (Type == 3)// Scarlet Updater
            {
                switch (ret)
                {
                    case (int)MonitorFactory.E_Scarlet.Auto:
                        i = 0;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Racing:
                        i = 9;
                        break;
                    case (int)MonitorFactory.E_Scarlet.RTS:
                        i = 10;
                        break;
                    case (int)MonitorFactory.E_Scarlet.FPS:
                        i = 11;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer1:
                        i = 12;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer2:
                        i = 8;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer3:
                        i = 4;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer4:
                        i = 5;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online1:
                        i = 3;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online2:
                        i = 1;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online3:
                        i = 2;
                        break;
                    default:
                        i = 0;
                        break;
                }
            }
            else if (Type == 2)// Scarlet
            {
                switch (ret)
                {
                    case (int)MonitorFactory.E_Scarlet.Auto:
                        i = 0;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer2:
                        i = 3;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer3:
                        i = 1;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamer4:
                        i = 2;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online1:
                        i = 8;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online2:
                        i = 4;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online3:
                        i = 5;
                        break;
                    case (int)MonitorFactory.E_Scarlet.Gamers_Online4:
                        i = 6;
                        break;
                    default:
                        i = 0;
                        break;
                }
            }
            else if (Type == 1)// SRGB
            {
                switch (ret)
                {
                    case (int)E_SRGB.REDEYE_PROTECTION:
                        i = 0;
                        break;
                    case (int)E_SRGB.STANDRRD:
                        i = 1;
                        break;
                    case (int)E_SRGB.MOVIE:
                        i = 2;
                        break;
                    case (int)E_SRGB.DCI_P3:
                        i = 3;
                        break;
                    case (int)E_SRGB.ADOBE_RGB:
                        i = 4;
                        break;
                    case (int)E_SRGB.COMFORT_VIEW:
                        i = 5;
                        break;
                    case (int)E_SRGB.GAME:
                        i = 6;
                        break;
                    case (int)E_SRGB.REC_709:
                        i = 7;
                        break;
                    case (int)E_SRGB.DISPLAYP3:
                        i = 8;
                        break;
                    default:
                        i = 0;
                        break;
                }
            }
            return i;
        }

        /// <summary>
        /// Create and Start Thread
        /// </summary>
        private void StartThread()
        {
            // IsBackground is false, so this thread keeps the process alive until it ends.
            IsTrdRunning = true;
            TrdRun = new Thread(Run);
            TrdRun.IsBackground = false;
            TrdRun.Start();
        }

        /// <summary>
        /// Close Thread
        /// </summary>
        private void CloseThread()
        {
            // Exceptions from Abort are swallowed and TrdRun is cleared either way; the console
            // line is written only when a live thread was found.
            IsTrdRunning = false;
            if (null != TrdRun && TrdRun.IsAlive)
            {
                try
                {
                    TrdRun.Abort();
                }
                catch (Exception e)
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
