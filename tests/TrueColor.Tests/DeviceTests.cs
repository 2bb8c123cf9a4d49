using GamingMonitor.Helper;
using MonitorControlLibrary;
using System;
using System.IO;
using System.Threading;
using UC_True_Color;
using Xunit;

namespace TrueColor.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void DeviceUnitInitialisesOnItsThreadAndSelectsTheMonitor()
        {
            // A monitors file cut short makes the first Initialize throw.
            string broken = Path.GetTempFileName();
            File.WriteAllText(broken, "[{\"Model\":1");
            Environment.SetEnvironmentVariable("TRUECOLOR_MONITORS", broken);
            DeviceUnit unit = new DeviceUnit();
            int thread = -1;
            bool failed = false;
            ManualResetEventSlim done = new ManualResetEventSlim();
            unit.OnInitialDone += (s, e) => { thread = Thread.CurrentThread.ManagedThreadId; done.Set(); };
            unit.OnGetModelFail += (s, e) => failed = true;
            unit.Start();
            try
            {
                unit.SettingChange(DeviceUnit.DeviceStatus.Initial);
                // SpinUntil polls because the failure is reported off the test thread, and it
                // fails the test after 3 s without it.
                Assert.True(SpinWait.SpinUntil(() => failed, 3000));

                // Models 1 and 3 sit at positions 0 and 1, so their bar codes are BC0 and BC1, and
                // the retry now finds a readable file.
                Devices.Attach(1, 3);
                unit.SettingChange(DeviceUnit.DeviceStatus.Initial);
                Assert.True(done.Wait(3000));
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, thread);
                Assert.Equal(DeviceUnit.DeviceStatus.Initial, unit.GetDllStatus());

                unit.SelectMonitor(1);
                // Position 1 was written with bar code BC1, so a match shows the selection reached
                // the shared MonitorUnit.
                Assert.True(SpinWait.SpinUntil(() => MonitorUnit.GetInstance().GetBarCode() == "BC1", 3000));
            }
            finally
            {
                unit.Dispose();
            }
        }

        [Fact]
        public void CoordinatorKeepsTheSupportedModelsAndMapsPositionsToDevices()
        {
            // There are four positions: -1 at 0, MEG_342C at 1, 99 at 2 and MAG_272CR at 3. The
            // assertions expect -1 and 99 to be dropped.
            Devices.Attach(-1, (int)MonitorFactory.ModelType.MEG_342C, 99, (int)MonitorFactory.ModelType.MAG_272CR);
            MonitorUnit.GetInstance().Initialize();
            DeviceCoordinator coordinator = DeviceCoordinator.GetInstance();
            // Init would also subscribe devUnit_OnInitialDone, whose body names DataCenter, a
            // class Mono can't load (it holds a WPF type): the test hands the unit in directly.
            typeof(DeviceCoordinator).GetField("monitorUnit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(coordinator, MonitorUnit.GetInstance());

            Assert.Equal(2, coordinator.SetMonitorListStatus());
            Assert.Equal(new[] { (int)MonitorFactory.ModelType.MEG_342C, (int)MonitorFactory.ModelType.MAG_272CR }, coordinator.GetModeList());
            // List position 1 is MAG_272CR, which was written at file position 3, so the real
            // index is 3, its UART version is 16 + 3, and the reverse lookup of 3 gives back 1.
            coordinator.SelectMonitor(1);
            Assert.Equal(3, coordinator.GetRealDeviceIndex());
            Assert.Equal(16 + 3, coordinator.GetUARTVersion());
            Assert.Equal(1, coordinator.GetRevMonitorDeviceDictionary(3));
        }

        [Fact]
        public void DetectorReportsStartupOnceThenChangesOnlyWhileRunning()
        {
            Devices.Attach(1);
            MonitorDetector detector = MonitorDetector.GetInstance();
            int startups = 0;
            bool started = false, detected = true;
            AutoResetEvent startup = new AutoResetEvent(false), changed = new AutoResetEvent(false);
            detector.OnStartupDetected += found => { startups++; started = found; startup.Set(); };
            detector.OnDetected += found => { detected = found; changed.Set(); };
            detector.ChangeStatus(true);
            detector.Start();
            try
            {
                Assert.True(startup.WaitOne(3000));
                Assert.True(started);

                // Clearing the variable leaves no monitor, so the change that follows must report
                // not found.
                Devices.Detach();
                detector.DeviceChanged();
                Assert.True(changed.WaitOne(3000));
                Assert.False(detected);

                detector.ChangeStatus(false);
                detector.DeviceChanged();
                // With the status off, the change event must not fire, and the startup count still
                // shows only the one report from Start.
                Assert.False(changed.WaitOne(300));
                Assert.Equal(1, startups);
            }
            finally
            {
                detector.Dispose();
            }
        }
    }
}
