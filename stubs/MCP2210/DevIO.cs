// Plain stand-in for Microchip's MCP2210 managed library and the USB-to-SPI bridge behind it, with
// no USB: one simulated bridge for the life of the process, which prints on standard output what
// it is told. The environment variable MCP2210_DEVICE holds the attached bridge's VID:PID in hex.
using System;
using System.Globalization;

namespace MCP2210
{
    public static class DllConstants
    {
        public const byte CURRENT_SETTINGS_ONLY = 0;
    }

    public class DevIO
    {
        public readonly SettingsIO Settings;
        public readonly FunctionsIO Functions;

        public DevIO(uint vid, uint pid)
        {
            bool attached = Bridge.IsAttached(vid, pid);
            Settings = new SettingsIO(attached);
            Functions = new FunctionsIO(attached);
        }
    }

    // The state of the one simulated bridge, kept for the life of the process.
    internal static class Bridge
    {
        public const int PIN_COUNT = 9;
        public const int GPIO = 0;
        public const int REFUSED = -1;

        // At power-up all nine pins are chip selects, idle high.
        public static byte[] designations = { 1, 1, 1, 1, 1, 1, 1, 1, 1 };
        public static uint direction = 0x1FF;
        public static uint levels = 0x1FF;
        public static uint bitRate;
        public static byte spiMode;
        public static uint txferSize;

        public static bool IsAttached(uint vid, uint pid)
        {
            string[] device = (Environment.GetEnvironmentVariable("MCP2210_DEVICE") ?? "").Split(':');
            uint attachedVid, attachedPid;
            return device.Length == 2
                && uint.TryParse(device[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out attachedVid)
                && uint.TryParse(device[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out attachedPid)
                && attachedVid == vid && attachedPid == pid;
        }

        // A clear direction bit on a GPIO pin makes it an output.
        public static uint OutputMask()
        {
            uint mask = 0;
            for (int i = 0; i < PIN_COUNT; i++) {
                if (designations[i] == GPIO && (direction & (1u << i)) == 0) {
                    mask |= 1u << i;
                }
            }
            return mask;
        }

        public static void Log(string line)
        {
            Console.WriteLine("MCP2210: " + line);
        }
    }
}
