/*
 * Reads and sets display brightness through the WMI classes WmiMonitorBrightness and
 * WmiMonitorBrightnessMethods in the root\WMI namespace, keeping the latest value in shared static
 * fields. InitBrightness checks support once and records the level list, GetBrightness refreshes
 * CurrentBrightness, and SetBrightness asks the first instance to change it. A brightness of 255
 * is treated as the sign that no usable reading came back.
 */
using System;
using System.Management;

namespace UC_True_Color
{
    public static class Brightness
    {
        /// <summary>
        /// 255 means no reading; each method here checks for it.
        /// </summary>
        public static byte CurrentBrightness = 255;
        /// <summary>
        /// Supported levels from the Level property; null until InitBrightness reads an instance.
        /// </summary>
        public static byte[] BrightnessLevel = null;
        public static bool IsEnabled = false;

        /// <summary>
        /// Created on first use and reused by GetBrightness and SetBrightness; InitBrightness
        /// builds its own scope and query.
        /// </summary>
        private static ManagementScope _scope;
        private static SelectQuery _queryCurrentBrightness;
        private static SelectQuery _queryBrightnessMethod;

        /// <summary>
        /// Walks the instances and stops at the first one with a brightness other than 255 and a
        /// level list; if there is none, the values from the last instance read remain. Any
        /// exception gives false and prints its message to the console. The searcher and collection
        /// are disposed afterwards, and the result is stored in IsEnabled.
        /// </summary>
        public static bool InitBrightness()
        {
            bool enabled = false;
            ManagementScope managementScope = new ManagementScope("root\\WMI");
            SelectQuery query = new SelectQuery("WmiMonitorBrightness");
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(managementScope, query);//适用于笔记本
            ManagementObjectCollection managementObjectCollection = null;
            try
            {
                managementObjectCollection = managementObjectSearcher.Get();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    CurrentBrightness = (byte)managementObject.GetPropertyValue("CurrentBrightness");
                    BrightnessLevel = new byte[(uint)managementObject.GetPropertyValue("Levels")];
                    BrightnessLevel = (byte[])managementObject.GetPropertyValue("Level");
                    if ((CurrentBrightness != 255) && (BrightnessLevel != null))
                    {
                        break;
                    }
                }
                if ((CurrentBrightness != 255) && (BrightnessLevel != null))
                {
                    enabled = true;
                }
                else
                {
                    enabled = false;
                }
            }
            catch (Exception e)
            {
                enabled = false;
                Console.WriteLine(e.Message);
            }

            if (managementObjectCollection != null)
            {
                managementObjectCollection.Dispose();
            }

            managementObjectSearcher.Dispose();
            IsEnabled = enabled;
            return enabled;
        }

        /// <summary>
        /// 获取次级显示器亮度,f.lux会改写此次级显示器亮度，不断循环获取
        /// </summary>
        /// <returns></returns>
        public static bool GetBrightness()
        {
            // Returns true when some instance reports a value other than 255, which stays in
            // CurrentBrightness. On an exception the result is false and CurrentBrightness keeps
            // whatever was set before the failure.
            bool result = true;

            if (_scope == null)
            {
                _scope = new ManagementScope("root\\WMI");
            }

            if (_queryCurrentBrightness == null)
            {
                _queryCurrentBrightness = new SelectQuery("WmiMonitorBrightness");
            }

            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(_scope, _queryCurrentBrightness);//适用于笔记本
            ManagementObjectCollection managementObjectCollection = null;
            try
            {
                managementObjectCollection = managementObjectSearcher.Get();
                // Resetting first keeps a value from an earlier call from making an empty result
                // look valid.
                CurrentBrightness = 255;
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    //---修改亮度，获取的值不是实时变化，需要触发，获取值可用
                    CurrentBrightness = (byte)managementObject.GetPropertyValue("CurrentBrightness");

                    if (CurrentBrightness != 255)
                    {
                        break;
                    }
                }

                // If no instance comes back, CurrentBrightness stays at 255 and the result is
                // false.
                if (CurrentBrightness != 255)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            if (managementObjectCollection != null)
            {
                managementObjectCollection.Dispose();
            }

            managementObjectSearcher.Dispose();
            return result;
        }

        /// <summary>
        /// 设置次级显示器亮度
        /// </summary>
        /// <returns></returns>
        public static bool SetBrightness(int value)
        {
            // Sends the value to the first WmiMonitorBrightnessMethods instance only, and gives
            // false on an exception. value is cast to byte, so it should be 0..255; larger values
            // wrap, e.g. 300 becomes 44.
            bool result = true;

            if (_scope == null)
            {
                _scope = new ManagementScope("root\\WMI");
            }

            if (_queryBrightnessMethod == null)
            {
                _queryBrightnessMethod = new SelectQuery("WmiMonitorBrightnessMethods");
            }

            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(_scope, _queryBrightnessMethod);//适用于笔记本
            ManagementObjectCollection managementObjectCollection = null;
            try
            {
                managementObjectCollection = managementObjectSearcher.Get();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // The first argument is WmiSetBrightness's timeout parameter, passed as
                    // UInt32.MaxValue.
                    managementObject.InvokeMethod("WmiSetBrightness", new object[] { UInt32.MaxValue, (byte)value });
                    break;
                }
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            if (managementObjectCollection != null)
            {
                managementObjectCollection.Dispose();
            }

            managementObjectSearcher.Dispose();
            return result;
        }
    }
}
