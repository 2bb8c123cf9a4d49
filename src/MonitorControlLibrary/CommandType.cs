namespace MonitorControlLibrary
{
    /// <summary>
    /// Monitor control commands. The Get* ids are also the ones written back with
    /// MonitorUnit.SettingChanged; a negative read-back means the monitor did not answer.
    /// </summary>
    public enum CommandType
    {
        GetScarleMode,
        GetSRGB,
        GetTrueColor,
        GetGameMode,
        USERMODE,
        P0465,
    }
}
