/*
 * Tests hexParser by writing small Intel HEX files to temporary files, one record at a time. Each
 * test checks the status, message and address range the parser leaves in static fields, and the
 * rows and pages it hands back. Because that state is static, each assertion reads the result of
 * the Parse call made just before it in the same test. A last test checks serialFlasher's CRC
 * routine against a standard check string.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Flash_Utility.Tests
{
    public class ParserTests
    {
        // The sizes that serialFlasher hands to hexParser.
        const ulong MEM_SIZE = (256 - 2) * 512;
        const byte ROW_SIZE = 128;
        const ushort PAGE_SIZE = 1024;

        /// <summary>One Intel HEX record with its checksum.</summary>
        internal static string Record(byte type, ushort address, params byte[] data)
        {
            // Record layout: the byte count, the address high byte then low byte, the record type,
            // then the data.
            var bytes = new[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
            // The checksum is the two's complement of the byte sum, so all bytes including it add
            // to zero modulo 256; for example Record(1, 0) sums to 1, gets FF, and gives
            // ":00000001FF".
            byte checksum = (byte)-bytes.Sum(b => b);
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2"))) + checksum.ToString("X2");
        }

        static hexParser Parse(params string[] lines) => Parse(ROW_SIZE, lines);

        static hexParser Parse(byte rowSize, params string[] lines)
        {
            // The file is deleted as soon as the constructor returns, and later getRowData and
            // getPageData calls still work, so the tests rely on the constructor reading the whole
            // file.
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            try { return new hexParser(file, MEM_SIZE, rowSize, PAGE_SIZE); }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ParsesRecordsWithGapAndExtendedLinearAddress()
        {
            // The type 4 record sets the upper address word to 0x0001, so the last data record
            // lands at 0x10400; endAddress 0x10402 is one past its second byte.
            var parser = Parse(
                Record(0, 0x0100, 1, 2, 3),
                Record(0, 0x0110, 4, 5),
                Record(4, 0, 0x00, 0x01),
                Record(0, 0x0400, 0xA0, 0xA1),
                Record(1, 0));

            Assert.True(hexParser.status);
            Assert.Equal(0x0100u, hexParser.startAddress);
            Assert.Equal(0x10402u, hexParser.endAddress);
            parser.getRowData(0x0100, out byte[] row);
            // Bytes no record wrote, such as 0x0103 and 0x0112, read back as 0xFF.
            Assert.Equal(new byte[] { 1, 2, 3, 0xFF, 0xFF }, row.Take(5));
            Assert.Equal(new byte[] { 4, 5, 0xFF }, row.Skip(0x10).Take(3));
            parser.getPageData(0x10400, out byte[] page);
            Assert.Equal(new byte[] { 0xA0, 0xA1, 0xFF }, page.Take(3));
        }

        [Fact]
        public void FirstRecordAtZeroKeepsStartAddressZero()
        {
            Parse(Record(0, 0x0000, 0x02, 0x08, 0x00), Record(0, 0x0800, 0x75, 0x81), Record(1, 0));

            Assert.True(hexParser.status);
            Assert.Equal(0x0000u, hexParser.startAddress);
            Assert.Equal(0x0802u, hexParser.endAddress);
        }

        [Fact]
        public void ExtendedSegmentAddressMovesTheFollowingRecords()
        {
            // The type 2 segment 0x1000 is multiplied by 16, giving base 0x10000, so the byte at
            // offset 0 ends up at 0x10000 and endAddress is 0x10001.
            var parser = Parse(Record(0, 0x0000, 0x02, 0x08, 0x00), Record(2, 0, 0x10, 0x00), Record(0, 0x0000, 0xAB), Record(1, 0));

            Assert.Equal(0x10001u, hexParser.endAddress);
            parser.getRowData(0x0000, out byte[] row);
            Assert.Equal(new byte[] { 0x02, 0x08, 0x00 }, row.Take(3));
            parser.getPageData(0x10000, out byte[] page);
            Assert.Equal(0xAB, page[0]);
        }

        [Fact]
        public void RowsAndPagesStartOnTheirBoundaries()
        {
            // Rows are 64 bytes here, so 0x00C0 (192 = 3 × 64) starts a row.
            var parser = Parse(64, Record(0, 0x00C0, 0xC0), Record(0, 0x0400, 0x04), Record(1, 0));

            parser.getRowData(0x00C0, out byte[] row);
            Assert.Equal(0xC0, row[0]);
            // 0x0500 lies inside the 1024-byte page that starts at 0x0400, so page[0] is the byte
            // written at 0x0400.
            parser.getPageData(0x0500, out byte[] page);
            Assert.Equal(0x04, page[0]);
        }

        /// <summary>
        /// Cases in order: no lines at all, a truncated record, non-hex address characters, and an
        /// upper address word of 0x0002 that would put its byte at 0x20000, past the 130048 bytes
        /// of MEM_SIZE.
        /// </summary>
        [Theory]
        [InlineData("Failed!! File is Empty")]
        [InlineData("Failed!! Hexfile parsing", ":0100")]
        [InlineData("Failed!! Hexfile parsing", ":10ZZ0000000102030405060708090A0B0C0D0E0FFF")]
        [InlineData("Failed!! Hexfile parsing", ":020000040002F8", ":0100000001FE")]
        public void MalformedFilesFail(string message, params string[] lines)
        {
            Parse(lines);

            Assert.False(hexParser.status);
            Assert.Equal(message, hexParser.statusMsg);
        }

        [Fact]
        public void CrcMatchesKnownVector()
        {
            // A form is built only to reach calculateCRC, and the using block disposes of it
            // afterwards.
            using (var form = new serialFlasher())
            {
                // 0x31C3 is the well-known CRC-16/XMODEM check value for the nine ASCII bytes
                // "123456789".
                Assert.Equal(0x31C3, form.calculateCRC(Encoding.ASCII.GetBytes("123456789"), 9));
            }
        }
    }
}
