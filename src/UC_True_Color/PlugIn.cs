using CS_CommonAPI;

namespace UC_True_Color
{
    /// <summary>
    /// What the host calls to load the plug-in. Later it calls UC_MainEntry.ReLoad when its data
    /// changed, and UC_MainEntry.InstanceCreationEvent or InstanceDeletionEvent when the monitor
    /// hub is plugged or unplugged.
    /// </summary>
    public static class PlugIn
    {
        public static UC_MainEntry Start(int componentId, Struct_PlatformInfo platformInfo, CommandHandler transferToUI)
        {
            DataCenter.ComponentID = componentId;
            DataCenter.PlatformInfo = platformInfo;
            DataCenter.Transfer_ToUI = transferToUI;
            DataCenter.MainEntry = new UC_MainEntry();
            return DataCenter.MainEntry;
        }
    }
}
