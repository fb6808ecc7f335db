using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WindowsFormsApplication1
{
    // The stand-in bridge lasts for the process and Console.Out is global, so all tests stay in
    // this one class, which xunit runs one test at a time.
    public class MainFormTests : IDisposable
    {
        readonly TextWriter consoleOut = Console.Out;
        readonly StringWriter bridgeOut = new StringWriter();
        readonly MainForm form = new MainForm();

        public MainFormTests()
        {
            Environment.SetEnvironmentVariable("MCP2210_DEVICE", "04D8:00DE");
            Console.SetOut(bridgeOut);
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            // Without this, later output in the process would keep going into this test's writer.
            Console.SetOut(consoleOut);
        }

        void Click(string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        string[] BridgeLines()
        {
            return bridgeOut.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        // Connects, then returns the bytes that Send put on the SPI bus for the text.
        string Send(string text)
        {
            Click("button1");
            // Clearing after connecting leaves only the lines from sending, so Single finds
            // exactly one transfer.
            bridgeOut.GetStringBuilder().Clear();
            form.Controls["textBox1"].Text = text;
            Click("button3");
            // The bytes follow the last colon, as in "MCP2210: SPI sent at 100000 bit/s in mode 1:
            // FF ...".
            return BridgeLines().Single(line => line.Contains("SPI sent")).Split(':').Last().Trim();
        }

        [Fact]
        public void ConnectFindsBridgeAndSetsItUp()
        {
            Click("button1");
            Click("button1");

            Assert.Equal("MCP2210 says hi", form.Controls["label1"].Text);
            // The first eight designations read back from the bridge: GP0 is now 0, the rest are
            // still 1.
            Assert.Equal("0 1 1 1 1 1 1 1 ", form.Controls["GPIO_label"].Text);
            string[] lines = BridgeLines();
            Assert.Contains("MCP2210: SPI bit rate 100000 bit/s", lines);
            Assert.Contains("MCP2210: SPI mode 1", lines);
            // Designation 0 and a clear direction bit make GP0 a GPIO output.
            Assert.Contains(lines, line => line.StartsWith("MCP2210: pin designations 0 ") && line.Contains("direction 0x000"));
        }

        [Fact]
        public void WithoutBridgeConnectSaysSoAndSendTestSendsNothing()
        {
            // Set before any click, so every bridge call is refused.
            Environment.SetEnvironmentVariable("MCP2210_DEVICE", null);

            Click("button2");
            Click("button1");
            Click("button2");

            Assert.Equal("Can't find MCP2210", form.Controls["label1"].Text);
            Assert.Equal("", bridgeOut.ToString());
        }

        [Fact]
        public void SendTestSendsSixteenFFBytesFramedByPulseOnGP0()
        {
            Click("button1");
            bridgeOut.GetStringBuilder().Clear();
            Click("button2");

            string[] lines = BridgeLines();
            int sent = Array.FindIndex(lines, line => line.Contains("SPI sent"));
            Assert.StartsWith("MCP2210: GP0 low", lines[sent - 2]);
            Assert.Equal("MCP2210: SPI transfer size 16 bytes", lines[sent - 1]);
            Assert.Equal("MCP2210: SPI sent at 100000 bit/s in mode 1: FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF", lines[sent]);
            Assert.StartsWith("MCP2210: GP0 high", lines[sent + 1]);
            Assert.StartsWith("MCP2210: GP0 low", lines[sent + 2]);
            // Nothing may be logged after GP0 goes low again.
            Assert.Equal(sent + 3, lines.Length);
        }

        [Fact]
        public void SendTurnsTextIntoSegmentPatternsPaddedToSixteenBytes()
        {
            // Each character gives two bytes: A is 00 F7, B is 12 8F, 1 is 00 06, 2 is 00 DB; four
            // characters fill 8 bytes and zeros fill the other 8.
            Assert.Equal("00 F7 12 8F 00 06 00 DB 00 00 00 00 00 00 00 00", Send("AB12"));
        }

        [Fact]
        public void SendBlanksSpaceLowerCaseAndCharactersWithoutPattern()
        {
            // The space, "a" and "#" each give 00 00, between * (3F C0) and Z (24 09).
            Assert.Equal("3F C0 00 00 00 00 00 00 24 09 00 00 00 00 00 00", Send("* a#Z"));
        }

        [Fact]
        public void SendDropsTextPastTheEighthCharacter()
        {
            // Eight characters fill all 16 bytes, so 8 and 9 are never sent.
            Assert.Equal("24 3F 00 06 00 DB 00 8F 12 E0 00 ED 00 FD 00 07", Send("0123456789"));
        }
    }
}
