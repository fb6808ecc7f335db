// Plain stand-in for the pin and transfer part of Microchip's MCP2210 managed library and the
// bridge behind it, with no USB; see DevIO.cs.
using System;

namespace MCP2210
{
    public class FunctionsIO
    {
        readonly bool attached;

        internal FunctionsIO(bool attached)
        {
            this.attached = attached;
        }

        // The nine pin levels as bits, GP0 in bit 0.
        public int GetGpioPinVal()
        {
            if (!attached) {
                return Bridge.REFUSED;
            }
            return (int)Bridge.levels;
        }

        // Only the GPIO outputs take the new levels.
        public int SetGpioPinVal(ushort pinValues)
        {
            if (!attached) {
                return Bridge.REFUSED;
            }
            uint outputs = Bridge.OutputMask();
            Bridge.levels = (Bridge.levels & ~outputs) | (pinValues & outputs);
            Bridge.Log("GP0 " + ((Bridge.levels & 1) != 0 ? "high" : "low")
                       + ", pin levels 0x" + Bridge.levels.ToString("X3"));
            return 0;
        }

        // The display sends nothing back, so the receive buffer is left as zeros.
        public int TxferSpiData(byte[] dataTx, byte[] dataRx)
        {
            if (!attached || dataTx.Length != Bridge.txferSize) {
                return Bridge.REFUSED;
            }
            Array.Clear(dataRx, 0, dataRx.Length);
            Bridge.Log("SPI sent at " + Bridge.bitRate + " bit/s in mode " + Bridge.spiMode + ": "
                       + BitConverter.ToString(dataTx).Replace("-", " "));
            return 0;
        }
    }
}
