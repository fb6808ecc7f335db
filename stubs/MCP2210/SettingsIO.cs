// Plain stand-in for the settings part of Microchip's MCP2210 managed library and the bridge
// behind it, with no USB; see DevIO.cs.
using System;

namespace MCP2210
{
    /// <summary>
    /// This stub ignores every whichToSet argument and changes only state in this process, unlike
    /// the MCP2210 library, which can also write the chip's power-up defaults.
    /// </summary>
    public class SettingsIO
    {
        readonly bool attached;

        internal SettingsIO(bool attached)
        {
            this.attached = attached;
        }

        public bool GetConnectionStatus()
        {
            return attached;
        }

        public int SetSpiBitRate(byte whichToSet, uint bitRate)
        {
            if (!attached) {
                return Bridge.REFUSED;
            }
            Bridge.bitRate = bitRate;
            Bridge.Log("SPI bit rate " + bitRate + " bit/s");
            return 0;
        }

        public int GetGpioPinDesignations(byte whichToGet, byte[] designations)
        {
            if (!attached) {
                return Bridge.REFUSED;
            }
            Array.Copy(Bridge.designations, designations, Bridge.PIN_COUNT);
            return 0;
        }

        public int SetGpioConfig(byte whichToSet, byte[] designations, uint direction, uint defaultOutput)
        {
            if (!attached) {
                return Bridge.REFUSED;
            }
            Array.Copy(designations, Bridge.designations, Bridge.PIN_COUNT);
            Bridge.direction = direction & 0x1FF;
            uint outputs = Bridge.OutputMask();
            Bridge.levels = (Bridge.levels & ~outputs) | (defaultOutput & outputs);
            Bridge.Log("pin designations " + string.Join(" ", Bridge.designations)
                       + ", direction 0x" + Bridge.direction.ToString("X3")
                       + ", levels 0x" + Bridge.levels.ToString("X3"));
            return 0;
        }

        public int SetSpiMode(byte whichToSet, byte spiMode)
        {
            if (!attached) {
                return Bridge.REFUSED;
            }
            Bridge.spiMode = spiMode;
            Bridge.Log("SPI mode " + spiMode);
            return 0;
        }

        public int SetSpiTxferSize(byte whichToSet, uint txferSize)
        {
            if (!attached) {
                return Bridge.REFUSED;
            }
            Bridge.txferSize = txferSize;
            Bridge.Log("SPI transfer size " + txferSize + " bytes");
            return 0;
        }
    }
}
