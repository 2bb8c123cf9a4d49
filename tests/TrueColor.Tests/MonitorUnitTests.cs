using MonitorControlLibrary;
using MonitorControlLibrary.Helper;
using Xunit;

namespace TrueColor.Tests
{
    public class MonitorUnitTests
    {
        [Fact]
        public void InitialisingWithTwoMonitorsRaisesInitialDoneAndListsTheirModels()
        {
            Devices.Attach((int)MonitorFactory.ModelType.MAG_274UPF, (int)MonitorFactory.ModelType.MEG_342C);
            MonitorUnit unit = MonitorUnit.GetInstance();
            int done = 0, failed = 0;
            // The handlers are kept in variables so the finally block can detach them from the
            // shared singleton, and later tests don't count into them.
            System.EventHandler onDone = (s, e) => done++, onFail = (s, e) => failed++;
            unit.OnInitialDone += onDone;
            unit.OnGetModelFail += onFail;
            try
            {
                Assert.True(unit.Initialize());
                Assert.Equal(1, done);
                Assert.Equal(0, failed);
                Assert.Equal(new[] { (int)MonitorFactory.ModelType.MAG_274UPF, (int)MonitorFactory.ModelType.MEG_342C }, unit.GetMonitorModelList());
                Assert.Equal(2, unit.GetMonitors());
                Assert.True(unit.InitMonitor(1));
                Assert.Equal("BC1", unit.GetBarCode());

                Devices.Attach();
                unit.Initialize();
                Assert.Equal(1, failed);
            }
            finally
            {
                unit.OnInitialDone -= onDone;
                unit.OnGetModelFail -= onFail;
            }
        }

        [Fact]
        public void ASettingWrittenIsReadBackPerMonitorAndCommand()
        {
            Devices.Attach(0, 1);
            MonitorUnit unit = MonitorUnit.GetInstance();
            unit.Initialize();

            Assert.True(unit.SettingChanged(CommandType.GetSRGB, 4, 1));

            Assert.True(unit.GetMonitorStatus(CommandType.GetSRGB, 1, out int value));
            Assert.Equal(4, value);
            unit.GetMonitorStatus(CommandType.GetTrueColor, 1, out value);
            // A command that was never written reads 0. Writes are kept per monitor, so monitor 0
            // also reads 0.
            Assert.Equal(0, value);
            unit.GetMonitorStatus(CommandType.GetSRGB, 0, out value);
            Assert.Equal(0, value);
            Assert.False(unit.GetMonitorStatus(CommandType.GetSRGB, 2, out value));
            Assert.Equal(-1, value);
            Assert.False(unit.SettingChanged(CommandType.GetSRGB, 4, 2));
        }

        [Fact]
        public void WithNoDeviceEveryQueryGivesItsNeutralValue()
        {
            Devices.Detach();
            MonitorUnit unit = MonitorUnit.GetInstance();

            Assert.False(unit.Initialize());
            Assert.False(unit.SettingChanged(CommandType.GetSRGB, 1, 0));
            Assert.False(unit.GetMonitorStatus(CommandType.GetSRGB, 0, out int value));
            Assert.Equal(0, value);
            Assert.Equal(0, unit.GetMonitors());
            Assert.False(unit.InitMonitor(0));
            Assert.Equal("", unit.GetBarCode());
            Assert.Equal("", unit.GetDCBarCode());
            Assert.Null(unit.GetMonitorModelList());
            Assert.Equal(0, unit.GetUARTVersion(0));
            Assert.False(unit.Release());
        }

        [Fact]
        public void MonitorHelperTellsAChangedMonitorSetFromAnUnchangedOne()
        {
            Devices.Attach(1);
            MonitorHelper.Initialize();
            MonitorHelper.CheckDeviceChanged();
            Assert.True(MonitorHelper.IsDetected());

            MonitorHelper.Initialize();
            // Re-initialising over the same one-monitor file is not a change, but adding a second
            // monitor is; with no file, nothing is detected.
            Assert.False(MonitorHelper.CheckDeviceChanged());

            Devices.Attach(1, 2);
            MonitorHelper.Initialize();
            Assert.True(MonitorHelper.CheckDeviceChanged());

            Devices.Detach();
            MonitorHelper.Initialize();
            Assert.False(MonitorHelper.IsDetected());
        }
    }
}
