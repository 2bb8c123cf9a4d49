using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrueColor.Tests
{
    /// <summary>
    /// Attaches monitors of the given models through the device stand-in's file.
    /// </summary>
    static class Devices
    {
        public static void Attach(params int[] models)
        {
            string path = Path.Combine(Path.GetTempPath(), "truecolor-monitors-" + Guid.NewGuid() + ".json");
            // Position i gets bar code BCi and UART version 16 + i. Calling it with no models
            // writes [], an empty list.
            File.WriteAllText(path, "[" + string.Join(",", models.Select((m, i) => "{\"Model\":" + m + ",\"BarCode\":\"BC" + i + "\",\"UARTVersion\":" + (16 + i) + "}")) + "]");
            Environment.SetEnvironmentVariable("TRUECOLOR_MONITORS", path);
        }

        public static void Detach()
        {
            Environment.SetEnvironmentVariable("TRUECOLOR_MONITORS", null);
        }
    }
}
