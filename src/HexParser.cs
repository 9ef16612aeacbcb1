/*
 * Loads an Intel HEX text file into a memory image and returns aligned slices of it. The
 * constructor reads every line, then processIntelHexFile hands each line in order to
 * processRecord, which splits it into header and data bytes and updates the upper-address state
 * used by later data records. Data bytes are copied to their computed address in a buffer
 * pre-filled with 0xFF, so gaps read as 0xFF. getRowData and getPageData need a completed parse
 * before they are called. Status and address range are kept in static fields shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Globalization;



namespace Flash_Utility
{
    public class hexParser
    {

        /// <summary>
        /// Indexes the four header bytes in the order they follow the colon.
        /// </summary>
        private enum HexRecord_t
        {
            BYTE_COUNT,
            ADD_MSB,
            ADD_LSB,
            RECORD_TYPE
        };

        /// <summary>
        /// Values 0 to 5 match the Intel HEX record type codes, so a parsed type byte compares with
        /// them directly.
        /// </summary>
        private enum RecordType_t
        {
            RECORD_TYPE_DATA,
            RECORD_TYPE_EOF,
            RECORD_TYPE_EXTENDED_SEGMENT_ADD,
            RECORD_TYPE_START_SEGMENT_ADD,
            RECORD_TYPE_EXTENDED_LINEAR_ADD,
            RECORD_TYPE_START_LINEAR_ADD
        };

        private enum DataRecord_t
        {
            DATA1,
            DATA2,
            DATA3,
        };

        const byte NO_OF_INTEL_HEX_PART = 4;
        const byte FILL_CHAR = 0xff;

        string[] hexFileString;

        byte[] dataBuffer;
        /// <summary>
        /// Upper 16 bits set by a type 4 record; they stay in force for later lines until another
        /// such record.
        /// </summary>
        ushort extendedAddress;
        /// <summary>
        /// Base from a type 2 record, already multiplied by 16.
        /// </summary>
        uint segmentAddress;
        byte m_rowSize;
        uint m_pageSize;
        int m_memSize;

        /// <summary>
        /// Because these are static, the most recent parse overwrites them for all instances.
        /// </summary>
        public static uint startAddress;
        public static uint endAddress;
        public static string statusMsg;
        public static Boolean status;

        /// <summary>
        /// readFile sets status true, and only a failed parse sets it back to false here. If
        /// readFile fails, parsing is skipped and its own message stands.
        /// </summary>
        public hexParser(string inputFile, ulong memSize, byte rowSize, UInt16 pageSize)
        {
                m_rowSize = rowSize;
                m_pageSize = pageSize;
                m_memSize = (int)memSize;

            if(readFile(inputFile))
            {
                if (processIntelHexFile() == false)
                {
                    statusMsg = "Failed!! Hexfile parsing";
                    status = false;
                    Console.WriteLine("Hex File is not processed");
                }
            }
        }

        public bool readFile(string fileName)
        {
            hexFileString = File.ReadAllLines(fileName);
            if(hexFileString.Length == 0)
            {
                statusMsg = "Failed!! File is Empty";
                status = false;
                return false;
            }
            status = true;
            return true;
        }

        public bool processIntelHexFile()
        {
            byte[] hexRecord;
            byte[] dataRecord;
            ushort address;

            startAddress = 0;
            endAddress = 0;
            // Each parse starts from a fresh image, so bytes from an earlier file do not carry
            // over.
            dataBuffer =  Enumerable.Repeat(FILL_CHAR, m_memSize).ToArray();

            foreach (var hexString in hexFileString)
            {
                if(processRecord(hexString, out address, out hexRecord, out dataRecord) == true)
                {
                 

                   // Builds the full address from the upper 16 bits, the segment base and the
                   // record offset. extendedAddress 0x0001 with address 0x2000 gives 0x12000.
                   uint segBaseAddress = (uint)((extendedAddress << 16) + segmentAddress + address);

                    // A line without a leading colon comes back with type 0xFF, which matches no
                    // case and is skipped.
                    switch (hexRecord[(int)HexRecord_t.RECORD_TYPE])
                    {
                        case (int)RecordType_t.RECORD_TYPE_DATA:
                            // Rejects a record that would run past the image. With a 0x10000-byte
                            // image, 16 bytes at 0xFFF8 fail because 0xFFF8 + 16 = 0x10008.
                            if ((ulong)segBaseAddress + hexRecord[(int)HexRecord_t.BYTE_COUNT] > (ulong)dataBuffer.Length)
                            {
                                return false;
                            }
                            // Only the first data record sets startAddress, whatever its address:
                            // endAddress stays 0 until a data record has been stored.
                            if (endAddress == 0x00)
                            {
                                startAddress = segBaseAddress;
                            }
                            
                            // Holds one past the last byte of the latest data record, not the
                            // highest address seen.
                            endAddress = segBaseAddress + hexRecord[(int)HexRecord_t.BYTE_COUNT];

                            Array.Copy(dataRecord, 0, dataBuffer, segBaseAddress, hexRecord[(int)HexRecord_t.BYTE_COUNT]);
                          
                            break;

                        // Types 2 and 4 were already applied in processRecord, and no case stops
                        // the loop, so parsing runs to the last line.
                        case (int)RecordType_t.RECORD_TYPE_EOF:
                            break;

                        case (int)RecordType_t.RECORD_TYPE_EXTENDED_SEGMENT_ADD:
                            break;

                        case (int)RecordType_t.RECORD_TYPE_START_SEGMENT_ADD:
                            break;

                        case (int)RecordType_t.RECORD_TYPE_EXTENDED_LINEAR_ADD:
                            break;

                        case (int)RecordType_t.RECORD_TYPE_START_LINEAR_ADD:
                            break;
                    }

                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns false only for a colon line that is too short, holds non-hex characters, or
        /// declares more data bytes than a row holds. Any other line returns true, and characters
        /// after the data bytes are not read.
        /// </summary>
        public bool processRecord(string inString, out ushort address, out byte[] hexRecord, out byte[] dataRecord)
        {
            address = 0x00;
            hexRecord = Enumerable.Repeat(FILL_CHAR, NO_OF_INTEL_HEX_PART).ToArray(); 
            dataRecord = Enumerable.Repeat(FILL_CHAR, m_rowSize).ToArray();
            if (inString.StartsWith(":") == true)
            {
                inString = inString.Remove(0, 1);
                // The header takes 8 hex characters: two each for the count, the two address bytes
                // and the type.
                if (inString.Length < NO_OF_INTEL_HEX_PART * 2)
                {
                    return false;
                }
                for (byte i = 0; i < NO_OF_INTEL_HEX_PART; i++)
                {
                    // A non-hex character makes the record malformed, like a short record.
                    if (!byte.TryParse(inString.Remove(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hexRecord[i]))
                        return false;
                    inString = inString.Remove(0, 2);
                }
                if (hexRecord[(int)HexRecord_t.BYTE_COUNT] > dataRecord.Length || inString.Length < hexRecord[(int)HexRecord_t.BYTE_COUNT] * 2)
                {
                    return false;
                }
                for (byte i = 0; i < hexRecord[(int)HexRecord_t.BYTE_COUNT]; i++)
                {
                    if (!byte.TryParse(inString.Remove(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out dataRecord[i]))
                        return false;
                    inString = inString.Remove(0, 2);
                }

                // Big-endian offset: header bytes 0x12 and 0x34 give 0x1234.
                address = (ushort)((hexRecord[(int)HexRecord_t.ADD_MSB] << 8) + hexRecord[(int)HexRecord_t.ADD_LSB]);

                // A type 4 record with data bytes 0x00, 0x01 sets the upper half to 0x0001.
                if(hexRecord[(int)HexRecord_t.RECORD_TYPE] == (int)RecordType_t.RECORD_TYPE_EXTENDED_LINEAR_ADD)
                {
                    extendedAddress = (ushort)((dataRecord[0] << 8) + dataRecord[1]);
                }
                else if (hexRecord[(int)HexRecord_t.RECORD_TYPE] == (int)RecordType_t.RECORD_TYPE_EXTENDED_SEGMENT_ADD)
                {
                    // The segment base is the 16-bit value times 16: 0x10,0x00 gives 0x10000.
                    segmentAddress = (uint)(((dataRecord[0] << 8) + dataRecord[1]) << 4);
                }
            }

            return true;
        }

        /// <summary>
        /// Prints size bytes as two-digit hex, 16 per line, with a line break before the first
        /// byte.
        /// </summary>
        public void printBuffer(byte[] buffer, ulong size)
        {
            for (ulong i = 0; i < size; i++)
            {
                if (((i % 16) == 0))
                {
                    Console.WriteLine("\r\n");
                }
                // ToString("X") turns 0x0A into "A", and PadLeft makes it "0A".
                Console.Write(buffer[i].ToString("X").PadLeft(2, '0') + " ");
            }

        }

        public bool getRowData(UInt32 rowStartAddress, out byte[] data) 
        {
            // Rounds down to a row boundary, which relies on m_rowSize being a power of two. With
            // rows of 64 bytes, 0x1234 & ~0x3F gives 0x1200.
            UInt32 rowAddress = rowStartAddress & ~(UInt32)(m_rowSize - 1);
            data = Enumerable.Repeat(FILL_CHAR, m_rowSize).ToArray();
            // Array.Copy throws if the row reaches past the image, so the true result carries no
            // information.
            Array.Copy(dataBuffer, rowAddress, data, 0, m_rowSize);

            return true;
        }

        public Boolean  getPageData(UInt32 pageStartAddress, out byte[] data)
        {
            // Page alignment works the same way. With pages of 512 bytes, 0x1234 & ~0x1FF gives
            // 0x1000.
            UInt32 pageAddress = pageStartAddress & ~(m_pageSize - 1);
            data = Enumerable.Repeat(FILL_CHAR, (int)m_pageSize).ToArray();
              Array.Copy(dataBuffer, pageAddress, data, 0, m_pageSize);

            return true;
        }

    }
}
