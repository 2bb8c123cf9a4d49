using System;
using System.Collections.Generic;

namespace MonitorControlLibrary.Interface
{
    /// <summary>
    /// One control session with the attached monitors. Initialize enumerates them and raises
    /// OnInitialDone, or OnGetModelFail when no model could be read.
    /// </summary>
    public interface IMonitor
    {
        event EventHandler OnInitialDone;
        event EventHandler OnGetModelFail;

        bool Initialize();
        bool Release();
        bool SendMonitorCommand(CommandType cmd, int value, int index);
        bool GetMonitorCommand(CommandType cmd, int index, out int value);
        int GetMonitors();
        bool InitMonitor(int number);
        string GetBarCode();
        string GetDCBarCode();
        List<int> GetMonitorModelList();
        int GetUARTVersion(int index);
    }
}
