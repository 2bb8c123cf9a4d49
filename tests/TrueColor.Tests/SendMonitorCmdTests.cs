using MonitorControlLibrary;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading;
using UC_True_Color;
using Xunit;

namespace TrueColor.Tests
{
    /// <summary>
    /// SendMonitorCmd is a process-wide worker: it is started once and disposed after the class.
    /// </summary>
    public class SendMonitorCmdWorker : IDisposable
    {
        public readonly SendMonitorCmd Cmd = SendMonitorCmd.GetInstance();
        /// <summary>
        /// Each OnCmdFinished releases one WaitOne.
        /// </summary>
        public readonly AutoResetEvent Finished = new AutoResetEvent(false);

        public SendMonitorCmdWorker()
        {
            Cmd.OnCmdFinished += done => Finished.Set();
            Cmd.Start();
        }

        public void Dispose()
        {
            Cmd.Dispose();
        }
    }

    public class SendMonitorCmdTests : IClassFixture<SendMonitorCmdWorker>
    {
        private readonly SendMonitorCmdWorker worker;
        private readonly MonitorUnit unit = MonitorUnit.GetInstance();

        public SendMonitorCmdTests(SendMonitorCmdWorker worker)
        {
            this.worker = worker;
            // xUnit builds a new test instance for each test, so every test starts from three
            // freshly written monitors, models 1 to 3, over the one shared worker.
            Devices.Attach(1, 2, 3);
            unit.Initialize();
        }

        private bool Send(int index, int mode, short type)
        {
            worker.Cmd.MonitorIndex = index;
            worker.Cmd.Mode = mode;
            worker.Cmd.MonitorTypeCmd = type;
            worker.Cmd.DeviceChanged();
            // False means no finish arrived within 3 s.
            return worker.Finished.WaitOne(3000);
        }

        private int Read(CommandType cmd, int index)
        {
            unit.GetMonitorStatus(cmd, index, out int value);
            return value;
        }

        [Fact]
        public void EachMonitorTypeReachesTheMonitorAsItsMappedValue()
        {
            // Type 0 sends mode 3 as 4 on GetTrueColor and mode 10 as 2 on GetSRGB. Type 1 passes
            // 7 straight to GetScarleMode. Type 2 maps modes 4 and 42 onto Gamer2 and Auto.
            Assert.True(Send(0, 3, 0));
            Assert.Equal(4, Read(CommandType.GetTrueColor, 0));
            Assert.True(Send(0, 10, 0));
            Assert.Equal(2, Read(CommandType.GetSRGB, 0));

            Assert.True(Send(1, 7, 1));
            Assert.Equal(7, Read(CommandType.GetScarleMode, 1));

            Assert.True(Send(2, 4, 2));
            Assert.Equal((int)MonitorFactory.E_Scarlet.Gamer2, Read(CommandType.GetScarleMode, 2));
            Assert.True(Send(2, 42, 2));
            Assert.Equal((int)MonitorFactory.E_Scarlet.Auto, Read(CommandType.GetScarleMode, 2));
        }

        [Fact]
        public void EveryModeOfEveryGamingOsdLineReadsBackThroughItsFamilysGetScarleMode()
        {
            // SetMonitorModeByIndex sends a _Creator line (family 1) as type 1 and the others
            // (family 3) as type 0; a _Creator line's modes go to monitor 1, which takes no type-0 write.
            JObject osd = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "TrueColor_GamingOSD.dat")));
            foreach (JToken model in osd["Model"])
            {
                bool creator = model["Name"].ToString().IndexOf("_Creator") != -1;
                foreach (int mode in model["Mode"].Values<int>())
                {
                    Assert.True(Send(creator ? 1 : 0, mode, (short)(creator ? 1 : 0)));
                    Assert.Equal(mode, worker.Cmd.GetScarleMode((short)(creator ? 1 : 3)));
                }
            }
        }

        [Fact]
        public void AMonitorThatDoesNotAnswerGetsNoWriteAndNoFinish()
        {
            Assert.False(Send(5, 3, 0));
            Assert.False(Send(5, 7, 1));
            Assert.Equal(-1, Read(CommandType.GetTrueColor, 5));
        }

        [Fact]
        public void GetScarleModeReadsBackThroughEachFamilysTable()
        {
            // These write the game-mode register directly, which the assertions expect
            // GetScarleMode to read through each family's table. For example, Racing on monitor 0
            // reads back as 9 through family 3.
            unit.SettingChanged(CommandType.GetGameMode, (int)MonitorFactory.E_Scarlet.Racing, 0);
            unit.SettingChanged(CommandType.GetGameMode, (int)MonitorFactory.E_Scarlet.Gamer3, 1);
            unit.SettingChanged(CommandType.GetGameMode, (int)MonitorFactory.E_SRGB.ADOBE_RGB, 2);

            worker.Cmd.MonitorIndex = 0;
            Assert.Equal(9, worker.Cmd.GetScarleMode(3));
            worker.Cmd.MonitorIndex = 1;
            Assert.Equal(1, worker.Cmd.GetScarleMode(2));
            Assert.Equal(4, worker.Cmd.GetScarleMode(3));
            worker.Cmd.MonitorIndex = 2;
            Assert.Equal(4, worker.Cmd.GetScarleMode(1));
            Assert.Equal(0, worker.Cmd.GetScarleMode(2));

            // With the NB panel listed the monitor sits one device index lower, clamped at 0.
            Assert.Equal(4, worker.Cmd.GetScarleMode(3, true));
            worker.Cmd.MonitorIndex = 0;
            Assert.Equal(9, worker.Cmd.GetScarleMode(3, true));
        }
    }
}
