/*
 * Tracks the monitors that the monitor library reports, keeps only supported models, and routes
 * selection and SDK lifecycle requests to a DeviceUnit. Init creates the DeviceUnit and subscribes
 * to its events. When the DeviceUnit reports initial success, devUnit_OnInitialDone rebuilds the
 * supported-monitor tables, sends a USB-init message through C_Client, and raises OnInitialDone or
 * OnGetModelFail. Two index spaces meet here: a monitor index counts only supported monitors and
 * keys deviceModelList, while a device index is a position in MonitorUnit's raw model list, and
 * MonitorDeviceDictionary and RevMonitorDeviceDictionary translate between them. Most members
 * dereference devUnit or monitorUnit, so Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MonitorControlLibrary;
using CS_CommonAPI;
using System.Windows.Media.Media3D;
using static UC_True_Color.DeviceUnit;
namespace UC_True_Color
{
    public class DeviceCoordinator
    {
        public enum UARTVersionType
        {
            AspectRatio_FW16 = 0x10,
            FreeSyncStatus_RefreshRate_FW17 = 0x11,
            FreeSyncNonDisable_FW19 = 0x13
        };

        /// <summary>
        /// Remote is set by RemoteChangeMonitor and goes back to Local only through
        /// ClearDeviceSelectStatus, so a reader can tell whether the last monitor change came
        /// through RemoteChangeMonitor.
        /// </summary>
        public enum DeviceSelectStatus
        {
            Local = 0,
            Remote
        };


        /// <summary>
        /// Written only under devSelLock; GetDeviceSelectStatus reads it directly.
        /// </summary>
        private DeviceSelectStatus deviceSelectStatus = DeviceSelectStatus.Local;
        private object devSelLock = new object();
        /// <summary>
        /// Created by the first GetInstance call and reused afterwards.
        /// </summary>
        private static DeviceCoordinator instance;

        private MonitorUnit monitorUnit = null;
        private DeviceUnit devUnit = null;

        /// <summary>
        /// Maps monitor index to device index and is filled by SetMonitorListStatus; for example it
        /// holds {0→1, 1→2} when raw entry 0 is unsupported and entries 1 and 2 are supported.
        /// </summary>
        Dictionary<int, int> MonitorDeviceDictionary = new Dictionary<int, int>();
        /// <summary>
        /// Maps device index to monitor index as the inverse of MonitorDeviceDictionary, and is
        /// used by GetSelectedModel and GetRevMonitorDeviceDictionary.
        /// </summary>
        Dictionary<int, int> RevMonitorDeviceDictionary = new Dictionary<int, int>();
        /// <summary>
        /// Holds the model value per monitor index, only for supported models and in raw-list
        /// order; its Count is the number of supported monitors.
        /// </summary>
        List<int> deviceModelList = new List<int>();
        /// <summary>
        /// Holds the selected monitor index; setting it through SelectMonitor does not contact the
        /// device, which only ChangeMonitor does.
        /// </summary>
        int curSelectedMonitor = 0;
        /// <summary>
        /// Gaming and creator views keep their own selections, read by GetCurrentGamingModel and
        /// GetCurrentCreatorModel; both index the same deviceModelList.
        /// </summary>
        int curSelectedMonitor_Gaming = 0;
        int curSelectedMonitor_Creator = 0;
        private bool testToggle = false;

        /// <summary>
        /// Lists the models treated as supported, compared by integer value against MonitorUnit's
        /// raw list. Entries must stay unique, because a duplicate would make SetMonitorListStatus
        /// add the same device index to RevMonitorDeviceDictionary twice, and Dictionary.Add then
        /// throws.
        /// </summary>
        public static List<MonitorFactory.ModelType> SupportDC2List = new List<MonitorFactory.ModelType>
        {
            MonitorFactory.ModelType.MAG_272CR,
            MonitorFactory.ModelType.MAG_274UPF,
            MonitorFactory.ModelType.MPG_321URX_QD,
            MonitorFactory.ModelType.MPG_321URX_QD_Creator,
            MonitorFactory.ModelType.MPG_321URX_QD_OD,
            MonitorFactory.ModelType.MAG_274QRF_QD,
            MonitorFactory.ModelType.MAG_321UP,
            MonitorFactory.ModelType.MAG_321CUPV,
            MonitorFactory.ModelType.MAG_274URF,
            MonitorFactory.ModelType.MAG_274UPF_M290,
            MonitorFactory.ModelType.MEG_342C,
            MonitorFactory.ModelType.MEG_342C_6MS,
            MonitorFactory.ModelType.MEG_381CQR_QD,
            MonitorFactory.ModelType.MEG_342CQR_QD,
            MonitorFactory.ModelType.MPG_341CQR_QD,
            MonitorFactory.ModelType.MPG_341CQRX_QD,
            MonitorFactory.ModelType.MPG_341CQPX_QD,
            MonitorFactory.ModelType.MPG_341CQPX_QD_Creator,
            MonitorFactory.ModelType.MPG_341CQPX_QD_OD,
            MonitorFactory.ModelType.MEG_381CQR_QD_M290,
        };

        /// <summary>
        /// Returns the shared coordinator and creates it on the first call.
        /// </summary>
        public static DeviceCoordinator GetInstance()
        {
            if (instance == null)
            {
                instance = new DeviceCoordinator();
            }
            return instance;
        }

        public event EventHandler OnInitialDone;
        public event EventHandler OnGetModelFail;

        /// <summary>
        /// Alternates between raising the DeviceUnit's success and failure events, starting with
        /// success, which drives devUnit_OnInitialDone or devUnit_OnGetModelFail here; Init must
        /// have run first.
        /// </summary>
        public void Test()
        {
            if (testToggle == false)
            {
                this.devUnit.InitSuccess();
                testToggle = true;
            }
            else
            {
                this.devUnit.InitFail();
                testToggle = false;
            }
        }

        /// <summary>
        /// Fetches the MonitorUnit singleton on every call, but creates, wires and starts the
        /// DeviceUnit only on the first call, so repeated calls never add duplicate handlers or
        /// worker threads.
        /// </summary>
        public void Init()
        {
            monitorUnit = MonitorControlLibrary.MonitorUnit.GetInstance();

            if (this.devUnit == null)
            {
                this.devUnit = new DeviceUnit();
                this.devUnit.OnInitialDone += new EventHandler(this.devUnit_OnInitialDone);
                this.devUnit.OnGetModelFail += new EventHandler(this.devUnit_OnGetModelFail);
                this.devUnit.Start();
            }
        }

        /// <summary>
        /// Forwards a DeviceUnit model failure to this class's subscribers, with null sender and
        /// arguments.
        /// </summary>
        private void devUnit_OnGetModelFail(object sender, EventArgs e)
        {
            if (this.OnGetModelFail != null)
            {
                this.OnGetModelFail(null, null);
            }
        }

        private void httpUnit_OnCheckDone(object sender, EventArgs e)
        {
            bool bSupport = (bool)sender;
        }

        /// <summary>
        /// Stops the DeviceUnit worker and releases MonitorUnit through DeviceUnit.Dispose; any
        /// exception is swallowed, including the null reference when Init never ran.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.devUnit.Dispose();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Passing false puts the DeviceUnit in Idle, so later requests are stored but its worker
        /// is not woken; passing true lets the next request wake it again.
        /// </summary>
        public void ChangeStatus(bool isChanged)
        {
            this.devUnit.ChangeStatus(isChanged);
        }


        /// <summary>
        /// Returns the live list, not a copy, so callers see it cleared and refilled by the next
        /// SetMonitorListStatus.
        /// </summary>
        public List<int> GetModeList()
        {
            return deviceModelList;
        }

        /// <summary>
        /// Get current model index with current monitor index
        /// </summary>
        public int GetCurrentModel()
        {
            // The selected monitor index must lie within deviceModelList, otherwise the List
            // indexer throws; with no supported monitors every call throws.
            return deviceModelList[GetMonitorIndex()];
        }


        public int SetGamingCurrentModel()
        {
            return 0;
        }

        public int SetCreatorCurrentModel()
        {
            return 0;
        }
        public int GetCurrentModel(bool monitorModel)
        {
            return deviceModelList[GetMonitorIndex()];
        }
        public bool QueryMonitorModelType(bool monitorModel)
        {
            bool ret = false;
            return ret;
        }
        /// <summary>
        /// Uses the gaming selection, which SelectMonitor does not change.
        /// </summary>
        public int GetCurrentGamingModel()
        {
            return deviceModelList[GetGamingMonitorIndex()];
        }

        public int GetCurrentCreatorModel()
        {
            return deviceModelList[GetCreatorMonitorIndex()];
        }

        /// <summary>
        /// Get current model index with specified monitor index(WPF system)
        /// </summary>
        public int GetSelectedModel(int index)
        {
            // index is a device index and is translated to a monitor index. An unmapped device
            // index, or any exception, falls back to the selected monitor's model, and that
            // fallback can itself throw when deviceModelList is empty. With Rev {1→0, 2→1}, index
            // 2 returns deviceModelList[1] and index 0 returns the selected monitor's model.
            try
            {
                if (RevMonitorDeviceDictionary.ContainsKey(index))
                {
                    return deviceModelList[RevMonitorDeviceDictionary[index]];
                }
                else
                {
                    return deviceModelList[GetMonitorIndex()];
                }
            }
            catch
            {
                return deviceModelList[GetMonitorIndex()];
            }

        }

        /// <summary>
        /// Returns the monitor index for a device index, or 0 when the device index is unmapped,
        /// which is the same value as the first supported monitor.
        /// </summary>
        public int GetRevMonitorDeviceDictionary(int index)
        {
            int nRet = 0;

            try
            {
                if (RevMonitorDeviceDictionary.ContainsKey(index))
                {
                    nRet = RevMonitorDeviceDictionary[index];
                }
            }
            catch { }

            return nRet;
        }

        /// <summary>
        /// Needs Init to have set monitorUnit; the raw list is fetched again for each
        /// SupportDC2List entry until one matches.
        /// </summary>
        public bool CheckSelectedIndexIsSupport(int index)
        {
            foreach (MonitorFactory.ModelType tmpmodelType in SupportDC2List)
            {
                // Uses a raw device index and accepts only the models in SupportDC2List.
                if ((int)tmpmodelType == monitorUnit.GetMonitorModelList()[index])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// How many monitors device is connected
        /// </summary>
        /// <returns></returns>
        public int GetMonitors()
        {
            // Counts supported monitors only; it is 0 before the first SetMonitorListStatus or
            // when none are supported.
            return deviceModelList.Count();
        }

        /// <summary>
        /// UART Version
        /// </summary>
        /// <returns></returns>
        public int GetUARTVersion()
        {
            // Translates the selected monitor index to a device index before asking MonitorUnit,
            // so it throws KeyNotFoundException when the selection has no entry in the map.
            return monitorUnit.GetUARTVersion(MonitorDeviceDictionary[GetMonitorIndex()]);
        }

        /// <summary>
        /// Only records the selection; ChangeMonitor is what queues the device-side switch.
        /// </summary>
        public void SelectMonitor(int index)
        {
            this.curSelectedMonitor = index;
        }
        public void SelectGamingMonitor(int index)
        {
            this.curSelectedMonitor_Gaming = index;
        }
        public void SelectCreatorMonitor(int index)
        {
            this.curSelectedMonitor_Creator = index;
        }
        public int GetMonitorIndex()
        {
            return this.curSelectedMonitor;
        }
        public int GetGamingMonitorIndex()
        {
            return this.curSelectedMonitor_Gaming;
        }
        public int GetCreatorMonitorIndex()
        {
            return this.curSelectedMonitor_Creator;
        }
        /// <summary>
        /// Throws KeyNotFoundException when the selected monitor index is not in the map, for
        /// example before the list is built.
        /// </summary>
        public int GetRealDeviceIndex()
        {
            return MonitorDeviceDictionary[this.GetMonitorIndex()];
        }
        /// <summary>
        /// index is a monitor index; it is translated to a device index and queued on the
        /// DeviceUnit worker, which later passes it to MonitorUnit.InitMonitor.
        /// </summary>
        public void ChangeMonitor(int index)
        {
            this.devUnit.SelectMonitor(MonitorDeviceDictionary[index]);
        }

        /// <summary>
        /// Works like ChangeMonitor but first marks the select status Remote, and the status stays
        /// Remote until ClearDeviceSelectStatus.
        /// </summary>
        public void RemoteChangeMonitor(int index)
        {
            ChangeDeviceSelectStatus();
            this.devUnit.SelectMonitor(MonitorDeviceDictionary[index]);
        }

        /// <summary>
        /// Queues a MonitorUnit.Initialize call on the DeviceUnit worker and returns at once.
        /// </summary>
        public void InitialSDK()
        {
            this.devUnit.SettingChange(DeviceUnit.DeviceStatus.Initial);
        }

        /// <summary>
        /// Queues a MonitorUnit.Release call on the DeviceUnit worker in the same way.
        /// </summary>
        public void ReleaseSDK()
        {
            this.devUnit.SettingChange(DeviceUnit.DeviceStatus.Release);
        }

        /// <summary>
        /// Returns true only after MonitorUnit has reported initial success and before the
        /// DeviceUnit worker starts its next request, which resets the status to Release.
        /// </summary>
        public bool IsDllInitial()
        {

            if (this.devUnit.GetDllStatus() == DeviceUnit.DeviceStatus.Initial)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reads the bar code, rebuilds the supported-monitor tables, always sends the USB-init
        /// message, and then raises one of this class's two events depending on whether any
        /// supported monitor was found.
        /// </summary>
        private void devUnit_OnInitialDone(object sender, EventArgs e)
        {
            monitorUnit.GetBarCode();
            int count = SetMonitorListStatus();

            // Each command array keeps its first byte and gets the UTF-8 payload after it; for "0"
            // the array becomes two bytes, the original first byte followed by the payload byte.
            byte[] data = Encoding.UTF8.GetBytes("0");
            Array.Resize<byte>(ref DataCenter.CMD_Send_UsbInit, 1 + data.Length);
            Array.Copy(data, 0, DataCenter.CMD_Send_UsbInit, 1, data.Length);
            CS_CommonAPI.C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_UsbInit);

            // When no supported monitor is found the failure event fires, and only if someone
            // subscribed is an empty detected-monitor list also sent, which leaves that command as
            // just its first byte.
            if (count == 0)
            {
                if (this.OnGetModelFail != null)
                {
                    this.OnGetModelFail(null, null);

                    data = Encoding.UTF8.GetBytes("");
                    Array.Resize<byte>(ref DataCenter.CMD_Set_Data_DetectedMonitorList, 1 + data.Length);
                    Array.Copy(data, 0, DataCenter.CMD_Set_Data_DetectedMonitorList, 1, data.Length);
                    CS_CommonAPI.C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_DetectedMonitorList);
                }
            }
            else
            {
                if (this.OnInitialDone != null)
                {
                    this.OnInitialDone(null, null);
                }
            }

            // Logged on both paths, together with the supported count.
            Log.LibLogWriter(@"devUnit_OnInitialDone Support MNT Count = " + count.ToString(), false);

        }
        /// <summary>
        /// Rebuilds both index maps and deviceModelList from MonitorUnit's raw model list and
        /// returns the number of supported monitors. DeviceIndex advances for every raw entry and
        /// ModelIndex only for supported ones. For a raw list [unsupported, X, Y] with X and Y in
        /// SupportDC2List, the maps become {0→1, 1→2} and {1→0, 2→1}, and deviceModelList becomes
        /// [X, Y].
        /// </summary>
        public int SetMonitorListStatus()
        {
            int ModelIndex = 0;
            int DeviceIndex = 0;
            // Cleared first so that a rebuild never keeps stale entries; the selected indexes are
            // not reset here.
            MonitorDeviceDictionary.Clear();
            RevMonitorDeviceDictionary.Clear();
            deviceModelList.Clear();


            foreach (int tmpModel in monitorUnit.GetMonitorModelList())
            {
                foreach (MonitorFactory.ModelType tmpmodelType in SupportDC2List)
                {
                    // A value must equal a SupportDC2List entry and be non-negative, so -1 is
                    // never accepted.
                    if (tmpModel == (int)tmpmodelType && tmpModel != -1 && tmpModel >= 0)
                    {
                        // Also requires the value to be a defined ModelType; the break stops at
                        // the first match, so an enum alias with the same value adds the device
                        // only once.
                        foreach (MonitorFactory.ModelType model in Enum.GetValues(typeof(MonitorFactory.ModelType)))
                        {
                            if (tmpModel == ((int)model))
                            {
                                MonitorDeviceDictionary.Add(ModelIndex, DeviceIndex);
                                RevMonitorDeviceDictionary.Add(DeviceIndex, ModelIndex);


                                deviceModelList.Add(tmpModel);
                                ModelIndex++;
                                break;
                            }
                        }
                    }
                }

                DeviceIndex++;

            }

            // Writes to the console whether each supported model's enum name contains "_Creator",
            // and swallows exceptions per model.
            int IsCreatorMode = 0;
            foreach (int m in deviceModelList)
            {
                try
                {
                    if (m >= 0)
                    {
                        if (((MonitorFactory.ModelType)m).ToString().IndexOf("_Creator") == -1)
                        {
                            Console.WriteLine($@"Gaming Monitor!");
                        }
                        else
                        {
                            Console.WriteLine($@"Creator Monitor!");
                        }
                        IsCreatorMode++;
                    }

                }
                catch
                {

                }

            }

            // devUnit_OnInitialDone uses this count to choose between its success and failure
            // paths.
            return deviceModelList.Count;


        }

        public DeviceSelectStatus GetDeviceSelectStatus()
        {
            return this.deviceSelectStatus;
        }

        /// <summary>
        /// Clear device select status to local when finish UI loading.
        /// </summary>
        public void ClearDeviceSelectStatus()
        {
            lock (this.devSelLock)
            {
                this.deviceSelectStatus = DeviceSelectStatus.Local;
            }
        }
        /// <summary>
        /// Change device select status everytime PCID select other monitor.
        /// </summary>
        private void ChangeDeviceSelectStatus()
        {
            lock (this.devSelLock)
            {
                this.deviceSelectStatus = DeviceSelectStatus.Remote;
            }

        }
    }
}
