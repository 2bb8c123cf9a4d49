/*
 * Wraps one IMonitor obtained from MonitorFactory behind a process-wide singleton and forwards
 * settings, status queries and identification calls to it. Initialize unsubscribes and releases
 * any previous monitor before creating a new one, and re-raises its OnInitialDone and
 * OnGetModelFail events as its own. Every forwarding method checks the shared monitor first and
 * returns a neutral value when there is none, so calls before Initialize or after the factory
 * yields null do not reach a monitor.
 */
using MonitorControlLibrary.Helper;
using MonitorControlLibrary.Interface;
using System;
using System.Collections.Generic;

namespace MonitorControlLibrary
{
    public class MonitorUnit
    {
        private static object lockObj = new object();

        /// <summary>
        /// Static, so it is shared by the whole process even though the handlers wired to it belong
        /// to the singleton instance.
        /// </summary>
        private static IMonitor Moni;

        private static object insLock = new object();
        private static MonitorUnit Instance;

        public event EventHandler OnInitialDone;
        public event EventHandler OnGetModelFail;

        public static MonitorUnit GetInstance()
        {

            // The lock ensures only one instance is created even when several threads ask at the
            // same time.
            lock (insLock)
            {
                if (Instance == null)
                {
                    Instance = new MonitorUnit();
                }
            }
            return Instance;
        }

        public bool Initialize()
        {
            

            // Unsubscribing before Release keeps events from the old monitor from reaching this
            // instance's subscribers once it is replaced.
            if (Moni != null)
            {
                Moni.OnInitialDone -= Moni_OnInitialDone;
                Moni.OnGetModelFail -= Moni_OnGetModelFail;

                Moni.Release();
 
            }

            Moni = MonitorFactory.newInstance();

            if (Moni != null)
            {
                // Handlers are attached before Moni.Initialize runs, so an OnInitialDone raised
                // during initialization still reaches subscribers.
                Moni.OnInitialDone += Moni_OnInitialDone;
                Moni.OnGetModelFail += Moni_OnGetModelFail;
            }
      

            if (Moni == null)
            {
                return false;
            }
            return Moni.Initialize();
        }

        private void Moni_OnGetModelFail(object sender, EventArgs e)
        {
            if (OnGetModelFail!=null)
            {
                // Subscribers get a null sender and null EventArgs, so handlers must not
                // dereference either.
                OnGetModelFail(null, null);
            }
        }

        private void Moni_OnInitialDone(object sender, EventArgs e)
        {
            if (OnInitialDone != null)
            {
                OnInitialDone(null, null);
            }
        }

        public bool Release()
        {
            LogHelper.Log("MonitorUnit Release start");
            if (Moni == null)
            {
                return false;
            }
            LogHelper.Log("MonitorUnit Moni Release start");

            // Only the event links are cut here; Moni stays assigned, so the null checks in the
            // forwarding methods still pass afterwards.
            Moni.OnInitialDone -= Moni_OnInitialDone;
            Moni.OnGetModelFail -= Moni_OnGetModelFail;

            LogHelper.Log("MonitorUnit Moni Release end");
            return Moni.Release();
        }

        public bool SettingChanged(CommandType cmd, int value, int index)
        {

            if (Moni == null)
            {
                return false;
            }

            return Moni.SendMonitorCommand(cmd,value,index);
        }

        public bool GetMonitorStatus(CommandType cmd, int index, out int value)
        {

            if (Moni == null)
            {
                value = 0;
                return false;
            }

            return Moni.GetMonitorCommand(cmd,index,out value);
        }

        public int GetMonitors()
        {
            if (Moni == null)
            {
                return 0;
            }
            return Moni.GetMonitors();
        }


        public bool InitMonitor(int number)
        {

            if (Moni == null)
            {
                return false;
            }

            return Moni.InitMonitor(number);
        }

        public string GetBarCode()
        {
            if (Moni == null)
            {
                return string.Empty;
            }
            return Moni.GetBarCode();
        }


        public string GetDCBarCode()
        {
            if (Moni == null)
            {
                return string.Empty;
            }
            return Moni.GetDCBarCode();
        }

        public List<int> GetMonitorModelList()
        {
            if (Moni == null)
            {
                // Unlike the other getters this returns null rather than an empty value when no
                // monitor exists, so callers must check before iterating.
                return null ;
            }
            return Moni.GetMonitorModelList();
        }

        public int GetUARTVersion(int index)
        {
            if (Moni == null)
            {
                return 0;
            }
            return Moni.GetUARTVersion(index);
        }
    }
}
