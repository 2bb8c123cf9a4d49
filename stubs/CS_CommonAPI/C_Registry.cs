// Stand-in for the host application's SDK: the registry where the host keeps its plug-ins' data.
using Microsoft.Win32;
using System;

namespace CS_CommonAPI
{
    public static class C_Registry
    {
        /// <summary>
        /// Relative keys are read below this key under HKEY_LOCAL_MACHINE.
        /// </summary>
        public const string Root = @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\";

        /// <summary>
        /// Null when the value is missing or unreadable.
        /// </summary>
        public static string GetKeyValue(string subKey, string valueName)
        {
            return GetExternKeyValue(Root + subKey, valueName);
        }

        /// <summary>
        /// -1 when the value is missing or unreadable.
        /// </summary>
        public static int GetKeyIntValue(string subKey, string valueName)
        {
            return GetExternKeyIntValue(Root + subKey, valueName);
        }

        public static bool IsKeyExist(string subKey)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Root + subKey))
                    return key != null;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsKeyNameExist(string subKey, string valueName)
        {
            return GetKeyValue(subKey, valueName) != null;
        }

        public static string GetExternKeyValue(string keyUnderHKLM, string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyUnderHKLM))
                    return key?.GetValue(valueName)?.ToString();
            }
            catch
            {
                return null;
            }
        }

        public static int GetExternKeyIntValue(string keyUnderHKLM, string valueName)
        {
            try
            {
                return Convert.ToInt32(GetExternKeyValue(keyUnderHKLM, valueName) ?? "-1");
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// What the host core writes for its plug-ins: a number as DWORD, anything else as text,
        /// and only when it differs from what the registry holds, so that no watcher is woken by
        /// a rewrite of the same value.
        /// </summary>
        public static void SetKeyValue(string keyUnderHKLM, string valueName, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyUnderHKLM))
                if (!value.Equals(key.GetValue(valueName)))
                    key.SetValue(valueName, value, value is int ? RegistryValueKind.DWord : RegistryValueKind.String);
        }
    }
}
