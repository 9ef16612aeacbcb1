/*
 * Runs a serial bootloader exchange from a Windows Forms window. It opens the chosen port at 9600
 * baud and sends an identify frame; once the device ACKs, the file controls are enabled, and a
 * hexParser loads the chosen hex file into 128-byte rows and 1024-byte pages. sendCommand builds
 * each frame as '$', a length byte, a command character and its data, and sets the shared cmd
 * field to the next step. On each single-byte ACK, serialRecv calls sendCommand again, so a flash
 * runs as a chain: baud change, an erase per page and a write per row, then optional verify and
 * time sync, a baud change back to 9600, and run app. rowCount, flashWriteProcess and
 * waitForSetBaudrateACK carry progress between ACKs; an error reply or a failed read stops the
 * chain and enables Flash again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;

namespace Flash_Utility
{
    public partial class serialFlasher : Form
    {
        /// <summary>
        /// True while the debug RichTextBox exists; appendDebugInfoTextbox and
        /// printBufferToDebugInfoTextbox test it before touching rtbDebugInfo, which is otherwise
        /// null or disposed.
        /// </summary>
        private bool debugEnable;
        /// <summary>
        /// Kept equal to both the checkbox and the Settings menu item; read when the last row is
        /// written to decide whether a CMD_VERIFY frame follows.
        /// </summary>
        private bool verifyAfterWrite;
        /// <summary>
        /// Set from chbDateTime; when true a CMD_SYNC_DATE_TIME frame follows the write, or the
        /// verify, before the baud rate goes back.
        /// </summary>
        private bool syncDateTime;
        //setup Baudrate to 9600 when connect to device default.
        private int selectedBaudrate = 115200, haveToSetBaud = 9600;
        /// <summary>
        /// Set when a CMD_SET_BAUDRATE frame is sent. While true sendCommand sends nothing;
        /// serialRecv clears it on the next ACK right after moving the port to haveToSetBaud, so
        /// host and device change rate at the same point.
        /// </summary>
        private bool waitForSetBaudrateACK;
        /// <summary>
        /// True from the Flash click until the last row is written. It picks what a baud change
        /// frame carries and what follows it: selectedBaudrate and erase while true, the connect
        /// rate and run app once false.
        /// </summary>
        private bool flashWriteProcess;
        /// <summary>
        /// Rate used to open the port and send the identify frame, and the rate the device is moved
        /// back to after a flash.
        /// </summary>
        private const int DEVICE_CONNECTION_BAUDRATE = 9600;
        private const ushort DEBUGINFO_TEXTBOX_WIDTH = 320;
        /// <summary>
        /// Also added to, or taken from, the form height together with 10 pixels when debug output
        /// is switched on or off.
        /// </summary>
        private const ushort DEBUGINFO_TEXTBOX_HEIGHT = 200;

        /// <summary>
        /// Text gathered across DataReceived events until it starts with a reply code; serialRecv
        /// clears it once such a reply is handled.
        /// </summary>
        private string response;
        /// <summary>
        /// The step sendCommand builds next. Each case sets it to the following step, so a flash is
        /// driven by ACKs calling sendCommand with whatever this holds.
        /// </summary>
        private byte cmd;
        /// <summary>
        /// Index of the next 128-byte row; its address is rowCount * ROW_SIZE, so row 3 starts at
        /// 0x180. Eight rows make one 1024-byte page.
        /// </summary>
        private UInt32 rowCount;
        private RichTextBox rtbDebugInfo;
        /// <summary>
        /// Null until a hex file is chosen. Its constructor fills status, statusMsg, startAddress
        /// and endAddress, which are read through the hexParser type itself, so they describe the
        /// last file parsed.
        /// </summary>
        private hexParser m_hexParser8051 = null;

        //definitions
        private const UInt64 MEM_SIZE = (256 - 2) * 512;
        /// <summary>
        /// PAGE_SIZE is ROW_SIZE times 8, which is why rowCount % 8 == 0 marks the first row of a
        /// page. MEM_SIZE, (256 - 2) * 512 = 130048, is passed with these sizes to the hexParser
        /// constructor.
        /// </summary>
        private const UInt16 PAGE_SIZE = 1024;
        private const byte ROW_SIZE = 128;
        /// <summary>
        /// Clears the low 7 bits: 0x1235 &amp; ROW_MASK = 0x1200, the start of its row.
        /// </summary>
        private const UInt32 ROW_MASK = ~(UInt32)(ROW_SIZE - 1);
        /// <summary>
        /// Clears the low 10 bits: 0x1235 &amp; PAGE_MASK = 0x1000, the start of its page.
        /// </summary>
        private const UInt32 PAGE_MASK = ~(UInt32)(PAGE_SIZE - 1);
        private const byte OPTION_BYTE_1 = 0;
        private const byte OPTION_BYTE_2 = 0;
        /// <summary>
        /// Sent high byte first in the identify frame: 0x25, then 0xD2.
        /// </summary>
        private const UInt16 DEVICE_ID = 0x25d2;
        /// <summary>
        /// Size of the largest frame, the write: start byte, length byte and 133 counted bytes
        /// (command, 4 address bytes, 128 data bytes), 135 in all.
        /// </summary>
        private const byte FRAME_MAX_LEN = 135;

        //frame byte position
        private enum frm_data
        {
            /// <summary>
            /// Each frame puts '$' at START, the count of the bytes after the length byte at
            /// CMD_LEN, the command character at CMD and its arguments from CMD_DATA on; values of
            /// more than one byte go high byte first.
            /// </summary>
            START = 0,
            CMD_LEN = 1,
            CMD = 2,
            CMD_DATA = 3,
        }

        //frame ack
        private enum frm_ack
        {
            /// <summary>
            /// '$' (0x24) starts each outgoing frame; '@', 'A', 'B' and 0x90 are the one-byte
            /// replies serialRecv handles, '@' being the one that moves the chain on.
            /// </summary>
            FRM_START = '$',
            FRM_ACK = '@',
            FRM_RANGE_ERROR = 'A',
            FRM_BADID_ERROR = 'B',
            FRM_UNKNOWN_CMD = 0x90,
        }

        //Packet length
        private enum CMD_Len
        {
            /// <summary>
            /// Each value is what sendCommand writes at CMD_LEN, the command byte plus its data:
            /// identify 1 + 2 ID bytes = 3, erase 1 + 4 address bytes = 5, verify 1 + 4 + 4 + 2 CRC
            /// bytes = 11, sync 1 + 6 time bytes = 7. The bytes sent are this count plus 2.
            /// </summary>
            CMD_IDENTIFY_LEN = 3,
            CMD_SETUP_LEN = 4,
            CMD_ERASE_LEN = 5,
            CMD_WRITE_LEN = 133,
            CMD_VERIFY_LEN = 11,
            CMD_LOCK_LEN = 3,
            CMD_RUN_APP_LEN = 3,
            CMD_SYNC_DATE_TIME_LEN = 7,
            CMD_CLEAR_ALL_LEN = 1,
            CMD_SET_BAUDRATE_LEN = 5
        }

        //command type
        private enum CMD_Type
        {
            /// <summary>
            /// The characters '0' to '9' and ':' are sent as the command byte. CMD_FLASH_DONE never
            /// goes out in a frame; it only marks that the run-app frame has been acknowledged.
            /// </summary>
            CMD_IDENTIFY = '0',
            CMD_SETUP = '1',
            CMD_ERASE = '2',
            CMD_WRITE = '3',
            CMD_VERIFY = '4',
            CMD_LOCK = '5',
            CMD_RUN_APP = '6',
            CMD_SYNC_DATE_TIME = '7',
            CMD_CLEAR_ALL = '8',
            CMD_SET_BAUDRATE = '9',
            CMD_FLASH_DONE = ':'
        }

        /// <summary>
        /// Runs on the UI thread after the identify ACK. Setting the text to Disconnect switches
        /// btnConnectDisconnect_Click to its close branch; btnFlash stays off until a file parses.
        /// </summary>
        private void updateUiAfterDeviceIDMatched()
        {
            btnBrowse.Enabled = true;
            openItem.Enabled = true;
            tbFileName.Enabled = true;
            chbVerifyAfterWrite.Enabled = true;
            verifyAfterWriteItem.Enabled = true;
            clearAllSettingsItem.Enabled = true;
            chbDateTime.Enabled = true;
            btnConnectDisconnect.Text = "Disconnect";
        }

        /// <summary>
        /// Target of UpdateUiBtn; error paths pass true so that another flash can be started.
        /// </summary>
        private void updateBtnFlashState(bool state)
        {
            btnFlash.Enabled = state;
        }

        /// <summary>
        /// Shows the one-line status; called directly on the UI thread, or through BeginInvoke from
        /// serialRecv and sendCommand.
        /// </summary>
        private void setMsgTolblResult(Color color, string msg)
        {
            lblResult.ForeColor = color;
            lblResult.Text = msg;
        }

        /// <summary>
        /// Starts a new line and inserts msg at the caret; setting SelectionColor before
        /// SelectedText colors only the inserted text.
        /// </summary>
        private void appendDebugInfoTextbox(Color color, string msg)
        {
            if (debugEnable == true)
            {
                rtbDebugInfo.AppendText("\r\n");
                rtbDebugInfo.SelectionColor = color;
                rtbDebugInfo.SelectedText = msg;
            }
        }

        /// <summary>
        /// Dumps size bytes as uppercase two-digit hex, 16 to a line, so 0x0A prints as "0A ".
        /// sendCommand passes CMD_LEN + 2, so a write frame prints 135 bytes over 9 lines.
        /// </summary>
        private void printBufferToDebugInfoTextbox(byte[] buffer, UInt64 size)
        {
            if (debugEnable == true)
            {
                rtbDebugInfo.AppendText("\r\n");
                for (UInt64 i = 0; i < size; i++)
                {
                    if ((i % 16) == 0)
                        rtbDebugInfo.AppendText("\r\n");

                    rtbDebugInfo.SelectionColor = Color.Blue;
                    rtbDebugInfo.SelectedText = buffer[i].ToString("x").PadLeft(2, '0').ToUpper() + " ";
                }
            }
        }

        public byte[] getBytesFromDateTime(DateTime t)
        {
            // Second, minute, hour, day, month, then the year modulo 100; 13:05:42 gives 42, 5, 13
            // as the first three bytes. Each value fits in a byte.
            return new byte[] { (byte)t.Second, (byte)t.Minute, (byte)t.Hour, (byte)t.Day, (byte)t.Month, (byte)(t.Year % 100) };
        }
        public serialFlasher()
        {
            InitializeComponent();

            this.getAvailablePorts();

            this.loadBaudrate();

            // Checks the entry whose text equals selectedBaudrate, "115200" at start.
            foreach (ToolStripMenuItem x in this.baudrateMenu.DropDownItems)
            {
                x.ImageScaling = ToolStripItemImageScaling.None;

                if (x.Text == this.selectedBaudrate.ToString())
                    x.Checked = true;
            }
        }

        public void loadBaudrate()
        {
            // baudrateMenuItemClick parses each entry's text back into an int, so these texts must
            // stay plain numbers.
            string[] s = { "9600", "19200", "38400", "57600", "115200" };
            foreach (string x in s)
            {
                this.baudrateMenu.DropDownItems.Add(x, null, this.baudrateMenuItemClick);
            }
        }

        /// <summary>
        /// Rebuilds both the combo box and the COM Port menu from the ports present now, and ends
        /// each with a "Refresh" entry. With no ports only "Refresh" is added and nothing is
        /// selected.
        /// </summary>
        public void getAvailablePorts()

        {
            if (cbCOMPort.Items.Count > 0)
                cbCOMPort.Items.Clear();

            if (COMPortMenu.DropDownItems.Count > 0)
                COMPortMenu.DropDownItems.Clear();

            if (SerialPort.GetPortNames().Length > 0)
            {
                foreach (string s in SerialPort.GetPortNames())
                {
                    Console.WriteLine(s);
                    cbCOMPort.Items.Add(s);
                    COMPortMenu.DropDownItems.Add(s, null, this.COMPortMenuItemClick);
                }
                // Selecting index 0 raises SelectedIndexChanged, which does not rebuild again
                // because the first entry is a port name, not "Refresh".
                cbCOMPort.SelectedIndex = 0;
            }
            cbCOMPort.Items.Add("Refresh");
            COMPortMenu.DropDownItems.Add("Refresh", null, this.COMPortMenuItemClick);
        }


        /// <summary>
        /// Bitwise CRC-16, polynomial 0x1021, start value 0 and no final XOR, over the first len
        /// bytes, most significant bit first. For the single byte 0x80: the first bit differs from
        /// crc's top bit, giving 0x1021; three plain shifts give 0x8108; the next shift drops a set
        /// bit, giving 0x1231; three more shifts give 0x9188.
        /// </summary>
        public UInt16 calculateCRC(byte[] buff, UInt32 len)
        {
            UInt16 crc = 0;

            for (UInt32 i = 0; i < len; i++)
            {
                byte x = buff[i];

                for (int j = 0; j < 8; j++)
                {
                    // (crc & 0x8000) >> 8 moves crc's top bit to 0x80, so the XOR is nonzero
                    // exactly when that bit and the data byte's top bit differ.
                    if (Convert.ToBoolean(((crc & 0x8000) >> 8) ^ (x & 0x80)))
                    {
                        crc = (UInt16)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                    // The compound shift on a byte drops bit 7, so the next data bit becomes the
                    // top bit.
                    x <<= 1;
                }
            }
            return crc;
        }

        /// <summary>
        /// SerialPort raises this on a worker thread, so every UI change here goes through
        /// BeginInvoke. Only a reply exactly one byte long drives the next step; a longer text that
        /// starts with a reply code is logged by its first byte and dropped.
        /// </summary>
        private void serialRecv(object sender, EventArgs e)
        {
            SerialPort port = (SerialPort)sender;
            // ReadExisting returns whatever has arrived, so the text is appended to what earlier
            // events left.
            response += port.ReadExisting();

            byte[] buffer = port.Encoding.GetBytes(response);

            if (buffer.Length != 0)
            {
                // Text whose first byte is none of these codes stays in response and is joined
                // with later reads.
                if(buffer[0] == (byte)frm_ack.FRM_ACK ||
                   buffer[0] == (byte)frm_ack.FRM_BADID_ERROR ||
                   buffer[0] == (byte)frm_ack.FRM_RANGE_ERROR ||
                   buffer[0] == (byte)frm_ack.FRM_UNKNOWN_CMD)
                {
                    this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Green, "Response ::: 0x" + buffer[0].ToString("X").PadLeft(2, '0'));
                    if (buffer.Length == 1)
                    {
                        switch (buffer[0])
                        {
                            case (byte)frm_ack.FRM_ACK:
                                // The port changes rate only after the device ACKs the baud
                                // change, and before sendCommand runs, so the next frame goes out
                                // at the new rate.
                                if (waitForSetBaudrateACK == true)
                                {
                                    //setting baudrate => always setup to 9600 after rcvd ACK for read Deviceinfo.
                                    m_serial.BaudRate = haveToSetBaud;
                                    waitForSetBaudrateACK = false;
                                }

                                // An identify or clear ACK ends the exchange; any other ACK
                                // continues the chain with the step cmd now holds.
                                if (cmd == (byte)CMD_Type.CMD_IDENTIFY)
                                {
                                    this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Green, "Device ID matched");
                                    this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Green, "Connected");
                                    this.BeginInvoke(new UpdateUiAfterDeviceIDMatched(updateUiAfterDeviceIDMatched));
                                }
                                else if (cmd == (byte)CMD_Type.CMD_CLEAR_ALL)
                                {
                                    this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Green, "Settings Cleared");
                                }
                                else
                                {
                                    this.sendCommand();
                                }
                                break;
                            // Error replies send nothing more, so the chain stops with cmd and
                            // rowCount as they were, and Flash is enabled again.
                            case (byte)frm_ack.FRM_RANGE_ERROR:
                                this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "Receive range error");
                                this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Red, "Failed!! Range error");
                                this.BeginInvoke(new UpdateUiBtn(updateBtnFlashState), true);
                                break;
                            case (byte)frm_ack.FRM_BADID_ERROR:
                                this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "BADID error");
                                this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Red, "Failed!! BADID error");
                                this.BeginInvoke(new UpdateUiBtn(updateBtnFlashState), true);
                                break;
                            case (byte)frm_ack.FRM_UNKNOWN_CMD:
                                this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "unknown command");
                                this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Red, "Failed!! unknown command");
                                this.BeginInvoke(new UpdateUiBtn(updateBtnFlashState), true);
                                break;
                            default:
                                break;
                        }
                    }
                    // Cleared for any text starting with a reply code, whether one byte or longer,
                    // so the next event starts fresh.
                    response = string.Empty;
                }
            }
        }

        /// <summary>
        /// Builds and sends the frame for cmd and, for most steps, sets cmd to the step the next
        /// ACK should trigger. Called on the UI thread for the first frame of a connect, flash or
        /// clear, and from serialRecv on the serial thread for each later frame.
        /// </summary>
        public void sendCommand()
        {
            // Nothing goes out while a baud change waits for its ACK; serialRecv clears the flag
            // before it calls again.
            if (waitForSetBaudrateACK == false)
            {
                byte[] buffer = new byte[FRAME_MAX_LEN];
                buffer[(int)frm_data.START] = (byte)frm_ack.FRM_START;
                switch ((CMD_Type)cmd)
                {
                    case CMD_Type.CMD_IDENTIFY:
                        buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_IDENTIFY_LEN;
                        buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_IDENTIFY;
                        buffer[(int)frm_data.CMD_DATA] = (byte)(DEVICE_ID >> 8);
                        buffer[(int)frm_data.CMD_DATA + 1] = (byte)(DEVICE_ID & 0xFF);
                        break;
                    case CMD_Type.CMD_ERASE:
                        // Erase frames go out only at the first row of a page: rowCount 8 gives
                        // pageAddr 8 * 128 = 0x400. Either way the next step is a write.
                        UInt32 pageAddr = rowCount * ROW_SIZE;
                        if ((rowCount % 8) == 0)
                        {
                            buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_ERASE_LEN;
                            buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_ERASE;
                            for (byte i = 0; i < 4; i++)
                            {
                                // High byte first: shifts of 24, 16, 8 and 0 give 00 00 04 00 for
                                // 0x400.
                                buffer[(int)frm_data.CMD_DATA + i] = (byte)(pageAddr >> (24 - (i * 8)));
                            }


                            cmd = (byte)CMD_Type.CMD_WRITE;
                        }
                        else
                        {
                            // Not at a page start: the nested call builds and sends the write for
                            // this row at once, with no erase.
                            cmd = (byte)CMD_Type.CMD_WRITE;
                            sendCommand();
                        }
                        break;

                    case CMD_Type.CMD_WRITE:
                        UInt32 rowAddr = rowCount * ROW_SIZE;
                        byte[] buff;

                        // When getRowData fails the frame is cleared, so nothing is sent and no
                        // later ACK arrives to continue the run.
                        if ((m_hexParser8051.getRowData(rowAddr, out buff)) == true)
                        {
                            buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_WRITE_LEN;
                            buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_WRITE;
                            for (byte i = 0; i < 4; i++)
                            {
                                buffer[(int)frm_data.CMD_DATA + i] = (byte)(rowAddr >> (24 - (i * 8)));
                            }

                            for (byte i = 0; i < ROW_SIZE; i++)
                            {
                                // Frame bytes 7 to 134 hold the row, after START, CMD_LEN, CMD and
                                // the 4-byte address.
                                buffer[(int)frm_data.CMD_DATA + 4 + i] = buff[i];
                            }

                            rowCount++;

                            // Number of rows up to and including the row holding the last address,
                            // endAddress - 1. For endAddress 0x1235: (0x1200 + 0x80) / 0x80 = 37, so
                            // the last row written covers 0x1200 to 0x127F.
                            if (rowCount >= ((((hexParser.endAddress - 1) & ROW_MASK) + ROW_SIZE) / ROW_SIZE))
                            {
                                // Clearing flashWriteProcess makes the later baud change return to
                                // the connect rate and be followed by run app rather than erase.
                                rowCount = 0;
                                flashWriteProcess = false;
                                // After the last row the chain goes to verify, else to time sync,
                                // else straight to the baud change.
                                if (verifyAfterWrite == true)
                                {
                                    cmd = (byte)CMD_Type.CMD_VERIFY;
                                }
                                else if (syncDateTime == true)
                                {
                                    cmd = (byte)CMD_Type.CMD_SYNC_DATE_TIME;
                                }
                                else
                                {
                                    cmd = (byte)CMD_Type.CMD_SET_BAUDRATE;
                                }

                            }
                            else if ((rowCount % 8) == 0)
                            {
                                cmd = (byte)CMD_Type.CMD_ERASE;
                            }
                        }
                        else
                        {
                            this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Red, "Failed!!getData at address");
                            this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "data at 0x" + rowAddr.ToString("X").PadLeft(8, '0') + " is out of memory range");
                            Array.Clear(buffer, 0, FRAME_MAX_LEN);
                            this.BeginInvoke(new UpdateUiBtn(updateBtnFlashState), true);
                        }
                        break;
                    case CMD_Type.CMD_VERIFY:
                        {
                            // Verify has no follow-up of its own, so the next step is set first:
                            // time sync if chosen, else the baud change.
                            if (syncDateTime == true)
                            {
                                cmd = (byte)CMD_Type.CMD_SYNC_DATE_TIME;
                            }
                            else
                            {
                                cmd = (byte)CMD_Type.CMD_SET_BAUDRATE;
                            }

                            buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_VERIFY_LEN;
                            buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_VERIFY;
                            UInt16 crc;

                            // The checked range is widened to whole pages. For start 0x0180 and
                            // end 0x1235: startAddr 0x0000, endAddr 0x1000 + 0x400 = 0x1400,
                            // hexSize 0x1400.
                            UInt32 startAddr = (hexParser.startAddress & PAGE_MASK);
                            UInt32 endAddr = ((hexParser.endAddress - 1) & PAGE_MASK) + PAGE_SIZE;

                            UInt32 hexSize = endAddr - startAddr;

                            // Holds hexSize bytes plus one row of room; only hexSize bytes enter
                            // the CRC.
                            byte[] tempPageBuff = new byte[hexSize + ROW_SIZE];

                            UInt32 remain = hexSize, i = 0;

                            // Both ends are page-aligned, so hexSize is a multiple of 1024; each
                            // pass copies one page, or a row when less than a page remains.
                            while (i < hexSize)
                            {
                                if (remain >= PAGE_SIZE)
                                {
                                    byte[] temp;
                                    if (m_hexParser8051.getPageData((startAddr + i), out temp) == true)
                                    {
                                        Array.Copy(temp, 0, tempPageBuff, i, PAGE_SIZE);
                                        i += PAGE_SIZE;
                                        remain -= PAGE_SIZE;
                                    }
                                    else
                                    {
                                        this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Red, "Failed!!getData at address");
                                        this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "data at 0x" + (startAddr + i).ToString("X").PadLeft(8, '0') + " is out of memory range");
                                        Array.Clear(buffer, 0, FRAME_MAX_LEN);
                                        this.BeginInvoke(new UpdateUiBtn(updateBtnFlashState), true);
                                        // break leaves only the while loop; i stays below hexSize,
                                        // so no CRC is added and the cleared frame is not sent.
                                        break;
                                    }
                                }
                                else
                                {
                                    byte[] temp;
                                    if (m_hexParser8051.getRowData((startAddr + i), out temp) == true)
                                    {
                                        Array.Copy(temp, 0, tempPageBuff, i, ROW_SIZE);
                                        i += ROW_SIZE;
                                        remain -= ROW_SIZE;
                                    }
                                    else
                                    {
                                        this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Red, "Failed!!getData at address");
                                        this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "data at 0x" + (startAddr + i).ToString("X").PadLeft(8, '0') + " is out of memory range");
                                        Array.Clear(buffer, 0, FRAME_MAX_LEN);
                                        this.BeginInvoke(new UpdateUiBtn(updateBtnFlashState), true);
                                        break;
                                    }
                                }
                            }

                            // True only when every read succeeded.
                            if (i >= hexSize)
                            {
                                crc = calculateCRC(tempPageBuff, hexSize);
                                Console.WriteLine("crc value from 0x{0} to 0x{1} is 0x{2}", startAddr.ToString("X").PadLeft(8, '0'), endAddr.ToString("X").PadLeft(8, '0'), crc.ToString("X").PadLeft(8, '0'));

                                for (byte j = 0; j < 4; j++)
                                {
                                    // Frame data: start address (4 bytes), end address one past
                                    // the last page (4 bytes), then the CRC high and low bytes.
                                    // For the example above: 00 00 00 00, 00 00 14 00, then the
                                    // CRC.
                                    buffer[(int)frm_data.CMD_DATA + j] = (byte)(startAddr >> (24 - (j * 8)));
                                }

                                for (byte j = 0; j < 4; j++)
                                {
                                    buffer[(int)frm_data.CMD_DATA + 4 + j] = (byte)(endAddr >> (24 - (j * 8)));
                                }

                                buffer[(int)frm_data.CMD_DATA + 8] = (byte)(crc >> 8);
                                buffer[(int)frm_data.CMD_DATA + 9] = (byte)crc;
                            }
                            break;
                        }

                    case CMD_Type.CMD_RUN_APP:
                        // Success is shown when the run-app frame is built, before its ACK; that
                        // ACK then reaches CMD_FLASH_DONE.
                        this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Green, "Success!!");
                        this.BeginInvoke(new UpdateUiBtn(updateBtnFlashState), true);
                        cmd = (byte)CMD_Type.CMD_FLASH_DONE;
                        buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_RUN_APP_LEN;
                        buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_RUN_APP;
                        buffer[(int)frm_data.CMD_DATA] = 0;
                        buffer[(int)frm_data.CMD_DATA + 1] = 0;
                        break;
                    case CMD_Type.CMD_SYNC_DATE_TIME:
                        {
                            // flashWriteProcess is already false here, so after this frame's ACK
                            // the baud change goes back to the connect rate.
                            cmd = (byte)CMD_Type.CMD_SET_BAUDRATE;

                            buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_SYNC_DATE_TIME_LEN;
                            buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_SYNC_DATE_TIME;

                            byte[] temp = this.getBytesFromDateTime(DateTime.Now);

                            // second -> minute -> hour -> day -> month -> year
                            for (byte i = 0; i < 6; i++)
                            {
                                buffer[(int)frm_data.CMD_DATA + i] = temp[i];
                            }

                            break;
                        }

                    case CMD_Type.CMD_CLEAR_ALL:
                        // Sent alone; serialRecv answers its ACK with "Settings Cleared" and sends
                        // nothing more.
                        buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_CLEAR_ALL_LEN;
                        buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_CLEAR_ALL;
                        break;
                    case CMD_Type.CMD_SET_BAUDRATE:
                        // The rate goes out high byte first: 115200 = 0x0001C200 gives 00 01 C2
                        // 00, and 9600 = 0x2580 gives 00 00 25 80.
                        waitForSetBaudrateACK = true;
                        buffer[(int)frm_data.CMD_LEN] = (byte)CMD_Len.CMD_SET_BAUDRATE_LEN;
                        buffer[(int)frm_data.CMD] = (byte)CMD_Type.CMD_SET_BAUDRATE;
                        // During a flash the device moves to the rate checked in the Baudrate
                        // menu; afterwards it moves back to the connect rate.
                        if (flashWriteProcess == true)
                        {
                            haveToSetBaud = selectedBaudrate;
                        }
                        else
                        {
                            haveToSetBaud = DEVICE_CONNECTION_BAUDRATE;
                        }
                        for (byte i = 0; i < 4; i++)
                        {
                            buffer[(int)frm_data.CMD_DATA + i] = (byte)(haveToSetBaud >> (24 - (i * 8)));
                        }

                        // Before the write the ACK leads to the erase step, after it to run app.
                        if (flashWriteProcess == false)
                            cmd = (byte)CMD_Type.CMD_RUN_APP;
                        else
                            cmd = (byte)CMD_Type.CMD_ERASE;

                        break;
                    case CMD_Type.CMD_FLASH_DONE:
                        // Reached on the run-app ACK; the buffer is cleared, so this step only
                        // updates the UI.
                        this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Green, "Flash Complete");
                        this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Green, "Application is running");
                        Array.Clear(buffer, 0, FRAME_MAX_LEN);
                        break;
                    case CMD_Type.CMD_SETUP:
                        break;
                    case CMD_Type.CMD_LOCK:
                        break;
                    default:
                        // Clearing the frame here means nothing is sent.
                        Array.Clear(buffer, 0, FRAME_MAX_LEN);
                        break;
                }

                // Cleared frames have 0 at START and are skipped. CMD_LEN + 2 adds the start and
                // length bytes, so a write frame is 133 + 2 = 135 bytes.
                if (buffer[(int)frm_data.START] != 0)
                {
                    this.BeginInvoke(new UpdateUiArray(printBufferToDebugInfoTextbox), buffer, (UInt64)(buffer[(int)frm_data.CMD_LEN] + 2));
                    // The frame is printed whether or not the port is still open; the write
                    // happens only on an open port.
                    if (m_serial.IsOpen == true)
                        m_serial.Write(buffer, 0, buffer[(int)frm_data.CMD_LEN] + 2);
                }
            }
        }
        /*
            @btnFlash_Click
            This button click initiate flash write process.
            Once the command sent from host to device.
            Device switch to boot-loader mode and start receive hex data for flash write from host.
        */
        private delegate void UpdateUiString(Color color, string text);
        /// <summary>
        /// The delegates match the UI helpers so that BeginInvoke can run them on the UI thread
        /// when called from serialRecv, which runs on the serial port's thread.
        /// </summary>
        private delegate void UpdateUiBtn(bool state);
        private delegate void UpdateUiArray(byte[] data, UInt64 len);
        private delegate void UpdateUiAfterDeviceIDMatched();
        /// <summary>
        /// The baud rate command goes out first. rowCount is set before it, and sending it moves cmd
        /// to the erase step, so the ACK for the baud change finds the erase step and the first row
        /// ready.
        /// </summary>
        private void btnFlash_Click(object sender, EventArgs e)
        {
            if (m_serial.IsOpen == true)
            {
                flashWriteProcess = true;
                // Starts at the row holding startAddress: 0x0180 / 128 = 3. Since 3 % 8 is not 0,
                // the erase step after the baud ACK sends no erase and writes row 3 at once; a
                // start of 0x0400 gives row 8, so page 0x400 is erased first.
                rowCount = (hexParser.startAddress / ROW_SIZE);
                cmd = (byte)CMD_Type.CMD_SET_BAUDRATE;
                sendCommand();

                // On the UI thread BeginInvoke only queues these, so they appear after the click
                // handler returns.
                this.BeginInvoke(new UpdateUiString(setMsgTolblResult), Color.Green, "Writing Flash");
                this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Green, "Flash write is started");
                // Stays off until an error reply, a failed read or the run-app step enables it
                // again.
                btnFlash.Enabled = false;
            }
            else
            {
                this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "Failed!!Port is not open");
            }
        }
        /*
            @btnConnectDisconnect_Click
            This button is used for connect and disconnect the COM Port with device.
        */
        private void btnConnectDisconnect_Click(object sender, EventArgs e)
        {
            // The button text is the connection state; it becomes "Disconnect" only after the
            // device ACKs the identify frame.
            if (this.btnConnectDisconnect.Text == "Connect")
            {
                try
                {
                    if (cbCOMPort.Text == "")
                    {
                        this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "Please select port settings");
                    }
                    else
                    {
                        // If the port opened but the identify got no ACK, the text is still
                        // "Connect"; a second click skips the open and resends the identify frame.
                        if (m_serial.IsOpen == false)
                        {
                            m_serial.PortName = cbCOMPort.Text;
                            m_serial.BaudRate = DEVICE_CONNECTION_BAUDRATE;
                            m_serial.Parity = Parity.None;
                            m_serial.StopBits = StopBits.One;
                            m_serial.Handshake = Handshake.None;
                            // Latin-1 keeps every reply byte as it is, 0x90 included.
                            m_serial.Encoding = Encoding.GetEncoding(28591);
                            // Removing first leaves a single handler after repeated connects.
                            m_serial.DataReceived -= new SerialDataReceivedEventHandler(serialRecv);
                            m_serial.DataReceived += new SerialDataReceivedEventHandler(serialRecv);
                            m_serial.Open();
                        }
                        if (m_serial.IsOpen == true)
                        {
                            appendDebugInfoTextbox(Color.Green, m_serial.PortName + " port is opened");
                            // Sent at 9600; its ACK in serialRecv enables the file and option
                            // controls.
                            cmd = (byte)CMD_Type.CMD_IDENTIFY;
                            this.sendCommand();
                        }
                        else
                        {
                            setMsgTolblResult(Color.Red, "Unable to open COM port");
                            appendDebugInfoTextbox(Color.Red, m_serial.PortName + " port is not opened");
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    appendDebugInfoTextbox(Color.Red, "Unauthorized Access" + m_serial.PortName + " port is not opened");
                    setMsgTolblResult(Color.Red, "Failed!! Port opening");
                }
                catch (System.IO.IOException)
                {
                    appendDebugInfoTextbox(Color.Red, m_serial.PortName + " port is not opened");
                    setMsgTolblResult(Color.Red, "Failed!! Port opening");
                }
            }
            else
            {
                // Closes the port and puts the controls back as they were before a connect; a new
                // Flash click sets rowCount, cmd and flashWriteProcess afresh.
                if (m_serial.IsOpen == true)
                {
                    m_serial.Close();
                    btnFlash.Enabled = false;
                    tbFileName.Text = string.Empty;
                    tbFileName.Enabled = false;
                    btnBrowse.Enabled = false;
                    openItem.Enabled = false;
                    chbVerifyAfterWrite.Enabled = false;
                    verifyAfterWriteItem.Enabled = false;
                    chbDateTime.Enabled = false;
                    clearAllSettingsItem.Enabled = false;
                    setMsgTolblResult(Color.Green, "Port is closed");
                    appendDebugInfoTextbox(Color.Green, cbCOMPort.Text + " port is closed");
                    btnConnectDisconnect.Text = "Connect";
                }
            }
        }
        /*
            @btnBrowse_Click
            Click this button, ask the hex file to user.
        */
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // openItem_Click and openItem_Click_1 repeat these same steps.
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
            openFileDialog.Title = "Browse Hex Files";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = "hex";
            openFileDialog.Filter = "iHex (*.hex)|*.hex|txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ReadOnlyChecked = true;
            openFileDialog.ShowReadOnly = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                tbFileName.Text = openFileDialog.FileName;

                // A new parser is made for each file; hexParser.status tells whether this parse
                // worked, and Flash is enabled only then.
                m_hexParser8051 = new hexParser(openFileDialog.FileName, MEM_SIZE, ROW_SIZE, PAGE_SIZE);
                if (hexParser.status == true)
                {
                    setMsgTolblResult(Color.Green, "HexFile Parsed");
                    appendDebugInfoTextbox(Color.Green, "HexFile is successfully parsed");
                    Console.WriteLine("Hex File startAddress = 0x{0} , and EndAddress = 0x{1}", hexParser.startAddress.ToString("X").PadLeft(4, '0'), hexParser.endAddress.ToString("X").PadLeft(4, '0'));
                    btnFlash.Enabled = true;
                }
                else
                {
                    setMsgTolblResult(Color.Red, hexParser.statusMsg);
                }
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Closing the main form disposes it, and with it the components container that holds
            // m_serial.
            this.Close();
        }

        private void cbCOMPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking "Refresh" rebuilds the lists, which selects the first port again when there
            // is one.
            if (((ComboBox)sender).Text == "Refresh")
            {
                getAvailablePorts();
            }
        }

        private void chbVerifyAfterWrite_CheckedChanged(object sender, EventArgs e)
        {
            // Convert.ToBoolean gives false for Unchecked (0) and true for any other CheckState.
            this.verifyAfterWrite = Convert.ToBoolean(chbVerifyAfterWrite.CheckState);
            this.verifyAfterWriteItem.Checked = this.verifyAfterWrite;
        }

        private void verifyAfterWriteItem_Click(object sender, EventArgs e)
        {
            this.verifyAfterWrite = Convert.ToBoolean(verifyAfterWriteItem.CheckState);
            // Setting the checkbox raises CheckedChanged, which only writes the same value back to
            // the menu item; setting Checked raises no Click, so the two handlers do not loop.
            this.chbVerifyAfterWrite.Checked = this.verifyAfterWrite;
        }

        private void enableDebugOutputItem_Click(object sender, EventArgs e)
        {
            // The form grows by 210 pixels, and the box sits 10 pixels under lblResult at (16 - 5,
            // 199 + 30 + 10) = (11, 239).
            debugEnable = Convert.ToBoolean(enableDebugOutputItem.CheckState);
            if (debugEnable == true)
            {
                this.Size = new Size(this.Width, this.Height + DEBUGINFO_TEXTBOX_HEIGHT + 10);
                rtbDebugInfo = new RichTextBox();
                rtbDebugInfo.Location = new Point(lblResult.Location.X - 5, lblResult.Location.Y + lblResult.Height + 10);
                rtbDebugInfo.Size = new Size(DEBUGINFO_TEXTBOX_WIDTH, DEBUGINFO_TEXTBOX_HEIGHT);
                rtbDebugInfo.AutoSize = false;
                rtbDebugInfo.Multiline = true;
                rtbDebugInfo.Name = "tbDebugInfo";
                rtbDebugInfo.Text = "Debug Info:";
                this.Controls.Add(rtbDebugInfo);
            }
            else
            {
                // The box is disposed here and rebuilt on the next enable; debugEnable is already
                // false, so later logging calls skip it.
                this.Controls.Remove(rtbDebugInfo);
                rtbDebugInfo.Dispose();
                this.Size = new Size(this.Width, this.Height - DEBUGINFO_TEXTBOX_HEIGHT - 10);
            }
        }

        private void COMPortMenuItemClick(object sender, EventArgs e)
        {
            // Setting Text on a drop-down list selects the matching entry, so choosing "Refresh"
            // here also triggers the rebuild.
            cbCOMPort.Text = ((ToolStripMenuItem)sender).Text;
        }

        private void baudrateMenuItemClick(object sender, EventArgs e)
        {
            // Only one rate is checked at a time; the value is used at the next Flash click,
            // inside the CMD_SET_BAUDRATE frame.
            foreach (ToolStripMenuItem x in this.baudrateMenu.DropDownItems)
            {
                x.Checked = false;
            }
            var item = (ToolStripMenuItem)sender;
            item.Checked = true;
            this.selectedBaudrate = int.Parse(item.Text);
        }

        private void openItem_Click(object sender, EventArgs e)
        {
            // Same steps as btnBrowse_Click.
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
            openFileDialog.Title = "Browse Hex Files";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = "hex";
            openFileDialog.Filter = "iHex (*.hex)|*.hex|txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ReadOnlyChecked = true;
            openFileDialog.ShowReadOnly = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                tbFileName.Text = openFileDialog.FileName;

                m_hexParser8051 = new hexParser(openFileDialog.FileName, MEM_SIZE, ROW_SIZE, PAGE_SIZE);
                if (hexParser.status == true)
                {
                    setMsgTolblResult(Color.Green, "HexFile Parsed");
                    appendDebugInfoTextbox(Color.Green, "HexFile is successfully parsed");
                    Console.WriteLine("Hex File startAddress = 0x{0} , and EndAddress = 0x{1}", hexParser.startAddress.ToString("X").PadLeft(4, '0'), hexParser.endAddress.ToString("X").PadLeft(4, '0'));
                    btnFlash.Enabled = true;
                }
                else
                {
                    setMsgTolblResult(Color.Red, hexParser.statusMsg);
                }
            }
        }

        private void exitItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnClearMemory_Click(object sender, EventArgs e)
        {
            // The clear frame goes out only after Yes.
            DialogResult dialogResult = MessageBox.Show(" This will erase all settings stored in the register including totalizers. Are you sure you want to proceed ?", "", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // With the port open the clear frame is sent and the handler returns; its ACK
                // shows "Settings Cleared".
                if (m_serial.IsOpen == true)
                {
                    cmd = (byte)CMD_Type.CMD_CLEAR_ALL;
                    sendCommand();

                    setMsgTolblResult(Color.Green, "Clearing Register Settings");
                    return;
                }
                else
                {
                    this.BeginInvoke(new UpdateUiString(appendDebugInfoTextbox), Color.Red, "Failed!!Port is not open");
                }
                cmd = (byte)CMD_Type.CMD_CLEAR_ALL;
                sendCommand();
            }
        }

        private void chkDateTime_CheckedChanged(object sender, EventArgs e)
        {
            // Read at the end of the write and again after verify.
            this.syncDateTime = Convert.ToBoolean(chbDateTime.CheckState);
        }

        private void clearAllSettingsItem_Click(object sender, EventArgs e)
        {
            // The menu item shares the confirm-and-send steps of btnClearMemory_Click.
            this.btnClearMemory_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wired to the form's Load event in InitializeComponent; its body is empty.
        /// </summary>
        private void serialFlasher_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to the menu strip's ItemClicked event; the menu items have their own Click
        /// handlers.
        /// </summary>
        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void aboutUsItem_Click(object sender, EventArgs e)
        {
            // Shown modally, so the main window waits until it closes.
            about frm_about_us = new about();
            frm_about_us.ShowDialog();
        }

        private void guideItem_Click(object sender, EventArgs e)
        {
            // Opens FlashUtility.chm at its table of contents.
            Help.ShowHelp(this, "FlashUtility.chm", HelpNavigator.TableOfContents, "");
        }

        /// <summary>
        /// Handler that InitializeComponent wires to the File &gt; Open item; same steps as
        /// btnBrowse_Click.
        /// </summary>
        private void openItem_Click_1(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
            openFileDialog.Title = "Browse Hex Files";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = "hex";
            openFileDialog.Filter = "iHex (*.hex)|*.hex|txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ReadOnlyChecked = true;
            openFileDialog.ShowReadOnly = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                tbFileName.Text = openFileDialog.FileName;

                m_hexParser8051 = new hexParser(openFileDialog.FileName, MEM_SIZE, ROW_SIZE, PAGE_SIZE);
                if (hexParser.status == true)
                {
                    setMsgTolblResult(Color.Green, "HexFile Parsed");
                    appendDebugInfoTextbox(Color.Green, "HexFile is successfully parsed");
                    Console.WriteLine("Hex File startAddress = 0x{0} , and EndAddress = 0x{1}", hexParser.startAddress.ToString("X").PadLeft(4, '0'), hexParser.endAddress.ToString("X").PadLeft(4, '0'));
                    btnFlash.Enabled = true;
                }
                else
                {
                    setMsgTolblResult(Color.Red, hexParser.statusMsg);
                }
            }
        }
    }
}
