/*
 * A Windows Forms window drives a display over SPI through an MCP2210 USB bridge, using the
 * MCP2210 library's DevIO object. The Connect handler opens the device, sets the bit rate, pin
 * designations and SPI mode, and records success in isConnected. Both send handlers rely on that
 * having run first, since send_data returns at once otherwise. The Send handler turns up to eight
 * characters of the text box into 16-bit patterns with ea_dsp0801_translate and packs them two
 * bytes each, while the test handler fills all 16 bytes with 255. send_data frames each 16-byte
 * transfer by driving GP0 by hand as chip select.
 */
using System;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public class MainForm : Form
    {
        /// <summary>
        /// Vendor and product IDs passed to the DevIO constructor to choose which USB device to
        /// open.
        /// </summary>
        uint MCP2210_VID = 0x04D8;
        uint MCP2210_PID = 0x00DE;

        /// <summary>
        /// Set only by button1_Click; while false, send_data does nothing, which also keeps it from
        /// touching UsbSpi before a DevIO exists.
        /// </summary>
        bool isConnected;
        /// <summary>
        /// Designations read back from the device on connect; entry 0 is then overwritten and the
        /// whole array written back by SetGpioConfig.
        /// </summary>
        byte[] gpioPinDes;
        MCP2210.DevIO UsbSpi;

        /// <summary>
        /// Designation codes stored in gpioPinDes entries; GPIO (0) marks a pin the program sets
        /// and clears itself.
        /// </summary>
        const int GPIO              = 0;
        const int CHIP_SELECT       = 1;
        const int DEDICATED_FUNCTION = 2;

        // SPI mode 1: clock idles low, data sampled on the trailing edge
        const byte SPI_MODE_1 = 1;

        /// <summary>
        /// Matches only space, the digits 0 to 9, uppercase A to Z and '*'; lowercase letters and
        /// every other character fall to default and give 0, an all-clear pattern. Each string
        /// starts with "00", so the top bit is clear and the Int16 is never negative, which keeps
        /// the shifts in button3_Click from carrying a sign.
        /// </summary>
        private Int16 ea_dsp0801_translate(char my_char){
            Int16 result = 0;

            switch (my_char){
                case ' ':
                    result = Convert.ToInt16("0000000000000000", 2);
                    break;
                case '0':
                    result = Convert.ToInt16("0010010000111111", 2);
                    break;
                case '1':
                    result = Convert.ToInt16("0000000000000110", 2);
                    break;
                case '2':
                    result = Convert.ToInt16("0000000011011011", 2);
                    break;
                case '3':
                    result = Convert.ToInt16("0000000010001111", 2);
                    break;
                case '4':
                    result = Convert.ToInt16("0001001011100000", 2);
                    break;
                case '5':
                    result = Convert.ToInt16("0000000011101101", 2);
                    break;
                case '6':
                    result = Convert.ToInt16("0000000011111101", 2);
                    break;
                case '7':
                    result = Convert.ToInt16("0000000000000111", 2);
                    break;
                case '8':
                    result = Convert.ToInt16("0000000011111111", 2);
                    break;
                case '9':
                    result = Convert.ToInt16("0000000011101111", 2);
                    break;
                case 'A':
                    result = Convert.ToInt16("0000000011110111", 2);
                    break;
                case 'B':
                    result = Convert.ToInt16("0001001010001111", 2);
                    break;
                case 'C':
                    result = Convert.ToInt16("0000000000111001", 2);
                    break;
                case 'D':
                    result = Convert.ToInt16("0001001000001111", 2);
                    break;
                case 'E':
                    result = Convert.ToInt16("0000000001111001", 2);
                    break;
                case 'F':
                    result = Convert.ToInt16("0000000001110001", 2);
                    break;
                case 'G':
                    result = Convert.ToInt16("0000000010111101", 2);
                    break;
                case 'H':
                    result = Convert.ToInt16("0000000011110110", 2);
                    break;
                case 'I':
                    result = Convert.ToInt16("0001001000001001", 2);
                    break;
                case 'J':
                    result = Convert.ToInt16("0000000000011110", 2);
                    break;
                case 'K':
                    result = Convert.ToInt16("0000110001110000", 2);
                    break;
                case 'L':
                    result = Convert.ToInt16("0000000000111000", 2);
                    break;
                case 'M':
                    result = Convert.ToInt16("0000010100110110", 2);
                    break;
                case 'N':
                    result = Convert.ToInt16("0000100100110110", 2);
                    break;
                case 'O':
                    result = Convert.ToInt16("0000000000111111", 2);
                    break;
                case 'P':
                    result = Convert.ToInt16("0000000011110011", 2);
                    break;
                case 'Q':
                    result = Convert.ToInt16("0000100000111111", 2);
                    break;
                case 'R':
                    result = Convert.ToInt16("0000100011110011", 2);
                    break;
                case 'S':
                    result = Convert.ToInt16("0000000011101101", 2);
                    break;
                case 'T':
                    result = Convert.ToInt16("0001001000000001", 2);
                    break;
                case 'U':
                    result = Convert.ToInt16("0000000000111110", 2);
                    break;
                case 'V':
                    result = Convert.ToInt16("0010010000110000", 2);
                    break;
                case 'W':
                    result = Convert.ToInt16("0010100000110110", 2);
                    break;
                case 'X':
                    result = Convert.ToInt16("0010110100000000", 2);
                    break;
                case 'Y':
                    result = Convert.ToInt16("0001010100000000", 2);
                    break;
                case 'Z':
                    result = Convert.ToInt16("0010010000001001", 2);
                    break;
                case '*':
                    result = Convert.ToInt16("0011111111000000", 2);
                    break;
                default:
                    result = Convert.ToInt16("0000000000000000", 2);
                    break;
            }

            return result;
        } // translate


        public MainForm()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A new DevIO is made on every click, replacing any earlier one.
            UsbSpi = new MCP2210.DevIO(MCP2210_VID, MCP2210_PID);

            isConnected = (UsbSpi.Settings.GetConnectionStatus());
            if (isConnected) {
                label1.Text = "MCP2210 says hi";
                // Set the SPI port bit rate
                UsbSpi.Settings.SetSpiBitRate(MCP2210.DllConstants.CURRENT_SETTINGS_ONLY, 1000 * 100);

                // Ten entries are passed to GetGpioPinDesignations, but the label below shows only
                // the first eight.
                gpioPinDes = new byte[10];
                UsbSpi.Settings.GetGpioPinDesignations(MCP2210.DllConstants.CURRENT_SETTINGS_ONLY, gpioPinDes);
                GPIO_label.Text = "";
                for(int i = 0; i < 8; i++){
                    GPIO_label.Text = GPIO_label.Text + gpioPinDes[i].ToString() + " ";
                }

                // GP0 must be a plain GPIO so send_data can toggle it as chip select; it is
                // changed here, before SetGpioConfig writes the array to the device.
                gpioPinDes[0] = GPIO;
                // A clear direction bit makes a GPIO pin an output, so with both values 0 GP0 is an
                // output that starts low.
                UsbSpi.Settings.SetGpioConfig(MCP2210.DllConstants.CURRENT_SETTINGS_ONLY, gpioPinDes,
                                              0, // All GPIO pins are configured as outputs
                                              0); // No GPIO pins are preset to logic high
                // Applied after the pin setup; like the other settings it uses
                // CURRENT_SETTINGS_ONLY.
                UsbSpi.Settings.SetSpiMode(MCP2210.DllConstants.CURRENT_SETTINGS_ONLY, SPI_MODE_1);
            }
            else {
                label1.Text = "Can't find MCP2210";
            }
        }

        // Send the data over SPI, then pulse the CS pin
        private void send_data(byte[] data){
            int GpioValue;
            // Second buffer handed to TxferSpiData, sized to match the 16-byte transfer.
            byte[] my_spi_data = new byte[16];

            if (!isConnected) {
                return;
            }
        
            // Pull Chip Select low
            GpioValue = UsbSpi.Functions.GetGpioPinVal();
            // 0x1FE clears bit 0 (GP0) and keeps bits 1 to 8, so other pins keep their levels; for
            // example 0x1FF becomes 0x1FE.
            GpioValue &= 0x1FE;
            UsbSpi.Functions.SetGpioPinVal((ushort)GpioValue);

             //Send SPI Data
            UsbSpi.Settings.SetSpiTxferSize(MCP2210.DllConstants.CURRENT_SETTINGS_ONLY, 16);
            // The transfer size is set to 16 just before, so data is expected to hold 16 bytes;
            // both callers pass exactly 16.
            UsbSpi.Functions.TxferSpiData(data, my_spi_data);

            // Raise the CS pin
            GpioValue = UsbSpi.Functions.GetGpioPinVal();
            // Setting bit 0 after the transfer ends the frame, for example 0x1FE becomes 0x1FF.
            GpioValue |= (1 << 0);
            UsbSpi.Functions.SetGpioPinVal((ushort)GpioValue);

            // Pull CS low
            GpioValue = UsbSpi.Functions.GetGpioPinVal();
            // Ending low leaves GP0 at the same low level SetGpioConfig gave it, so every call
            // starts and ends from that state.
            GpioValue &= 0x1FE;
            UsbSpi.Functions.SetGpioPinVal((ushort)GpioValue);
        }

        // Test button - lights ALL segments
        private void button2_Click(object sender, EventArgs e)
        {
            byte[] my_data = new byte[16];
            int i;

            // Send all led on
            for(i=0; i<16; i++){
                // 255 sets every bit, so all 16 bytes carry all ones.
                my_data[i] = 255;
            }

            send_data(my_data);
        }

        // Send the text box contents to the display
        private void button3_Click(object sender, EventArgs e){
            byte[] my_data = new byte[16];
            int loop_val;
            int string_len;
            Int16 temp_buff;

            string_len = textBox1.Text.Length;
            // The text length is clamped, but the loop below only reads the first eight positions,
            // so characters past the eighth never reach the display.
            if (string_len > 16){
                string_len = 16;
            }

            // Each of the eight positions fills two bytes, high byte first. For '1' the pattern is
            // 6, so position 0 gives my_data[0] = 0 and my_data[1] = 6.
            for(loop_val=0; loop_val < 8; loop_val++){
                if (loop_val < string_len){

                    temp_buff = ea_dsp0801_translate(textBox1.Text.ToCharArray()[loop_val]);

                    my_data[(loop_val * 2)] = (byte)(temp_buff >> 8);
                    my_data[((loop_val * 2) + 1)] = (byte)(temp_buff & 255);
                } else {
                    // Positions past the end of the text are written as zero, the same result as a
                    // space.
                    my_data[(loop_val * 2)] = 0;
                    my_data[((loop_val * 2) + 1)] = 0;
                }
            }

            send_data(my_data);
        
        }


        // GUI related members
        #region
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created parts that need disposal; it is released only on
            // an explicit Dispose, not from a finalizer.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label GPIO_label;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.TextBox textBox1;

        /// <summary>
        /// Creates the seven controls, places them and hooks button1, button2 and button3 to their
        /// Click handlers; the constructor calls it before any handler can run.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.GPIO_label = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(56, 24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Connect";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(137, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Not connected";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(56, 54);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Send Test";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(295, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Pin Assignments:";
            // 
            // GPIO_label
            // 
            this.GPIO_label.AutoSize = true;
            this.GPIO_label.Location = new System.Drawing.Point(388, 29);
            this.GPIO_label.Name = "GPIO_label";
            this.GPIO_label.Size = new System.Drawing.Size(53, 13);
            this.GPIO_label.TabIndex = 4;
            this.GPIO_label.Text = "Unknown";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(56, 83);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 5;
            this.button3.Text = "Send";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(140, 85);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(178, 20);
            this.textBox1.TabIndex = 6;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(496, 126);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.GPIO_label);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Name = "MainForm";
            this.Text = "MOD-1013 (MCP2210) - DSP-0801 Demo";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
