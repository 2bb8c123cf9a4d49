// Stand-in for the host application's SDK: the host core that receives a plug-in's commands.
// It applies the data commands that go to the registry, writing a value only when it changes,
// and logs every command it gets.
using System;
using System.Text;

namespace CS_CommonAPI
{
    public static class C_Client
    {
        public const string DataKey = C_Registry.Root + @"Component\True Color\Data";
        public const string SyncDataKey = C_Registry.Root + "SyncData";

        /// <summary>
        /// data: a one-byte command code followed by its UTF-8 payload.
        /// </summary>
        public static void SendData(int componentId, byte[] data)
        {
            string payload = data.Length > 1 ? Encoding.UTF8.GetString(data, 1, data.Length - 1) : "";
            Log.LibLogWriter(string.Format("SendData component={0} cmd={1} payload={2}", componentId, BitConverter.ToString(data, 0, Math.Min(data.Length, 8)), payload), false);
            try
            {
                switch (data[0])
                {
                    case 0x54: // CMD_Set_Data
                    case 0x59: // CMD_Set_Temp_Monitor_Mode
                        Apply(DataKey, payload, ';', false);
                        break;
                    case 0x55: // CMD_Set_Data_DWord
                        Apply(DataKey, payload, ';', true);
                        break;
                    case 0x52: // CMD_Mode_SyncData_Str
                        Apply(SyncDataKey, payload, ',', false);
                        break;
                    case 0x53: // CMD_Mode_SyncData_DWord
                        Apply(SyncDataKey, payload, ',', true);
                        break;
                    case 0x56: // CMD_Set_Data_DetectedMonitorList
                        C_Registry.SetKeyValue(DataKey, "DetectedMonitorList", payload);
                        break;
                    case 0x74: // CMD_Set_Data_MonitorType
                        C_Registry.SetKeyValue(DataKey, "MonitorType", payload);
                        break;
                    case 0x75: // CMD_Set_Data_ClearNGM_Command
                        C_Registry.SetKeyValue(DataKey, "NGM_Command", payload);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.LibLogWriter("SendData failed: " + ex.Message, true);
            }
        }

        /// <summary>
        /// payload: Name, separator, Value; the value is stored as a number when asked to.
        /// </summary>
        private static void Apply(string key, string payload, char separator, bool number)
        {
            int at = payload.IndexOf(separator);
            string name = payload.Substring(0, at), value = payload.Substring(at + 1);
            C_Registry.SetKeyValue(key, name, number ? (object)Convert.ToInt32(value) : value);
        }
    }
}
