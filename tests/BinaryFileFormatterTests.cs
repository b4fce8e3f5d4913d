namespace PropScriptBitInspector.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class BinaryFileFormatterTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts from a freshly read image with
        /// default options.
        /// </summary>
        private readonly BinaryFileFormatter formatter = new BinaryFileFormatter();

        public BinaryFileFormatterTests()
        {
            string errStr = "";
            this.formatter.ReadFileIntoMemory(TestImage.Write(), ref errStr);
        }

        private string[] Lines()
        {
            // The listing uses CRLF line breaks, and None keeps empty entries, so an array index
            // is the listing line and the address is index × 4.
            return this.formatter.GetDisplayText().Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }

        [Fact]
        public void ReadFileIntoMemoryReadsTheHeader()
        {
            // Bytes 00 B4 C4 04 read little-endian give 0x04C4B400 = 80,000,000.
            Assert.Equal("80000000", this.formatter.GetClockFreq());
            Assert.Equal("6F", this.formatter.GetXTALMode());
            Assert.Equal("9A", this.formatter.GetChecksum());
            // Header words are little-endian: bytes 10 00 give 0010.
            Assert.Equal("0010", this.formatter.GetProgramBaseAsStr());
            Assert.Equal("0038", this.formatter.GetVariableBaseAsStr());
            Assert.Equal("0040", this.formatter.GetStackBaseAsStr());
            Assert.Equal("0034", this.formatter.GetInitialProgramCounterAsStr());
            Assert.Equal("0048", this.formatter.GetInitialStackCounterAsStr());
        }

        [Fact]
        public void ReadFileIntoMemoryRefusesANullOrMissingFile()
        {
            string errStr = "";
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".binary");
            // 101 is the code for a null name and 102 for a missing file, and the error text names
            // the path.
            Assert.Equal(101, this.formatter.ReadFileIntoMemory(null, ref errStr));
            Assert.Equal(102, this.formatter.ReadFileIntoMemory(missing, ref errStr));
            Assert.Contains(missing, errStr);
        }

        [Fact]
        public void GetDisplayTextLabelsTheReferencedLongs()
        {
            string[] lines = this.Lines();
            Assert.Equal("     0000 00 B4 C4 04", lines[0]);
            Assert.Equal("     0010 28 00 02 01 NOP", lines[4]);
            // A label names a cog register, and cog long n sits at 0x18 + 4n, so register 5 is
            // 002C and register 6 is 0030. Labels are padded with underscores to four characters.
            Assert.Equal("L__0 0018 06 0A BC A0 MOV L__5 L__6", lines[6]);
            Assert.Equal("     001C 01 0A FC 80 ADD L__5 #1", lines[7]);
            Assert.Equal("     0020 00 00 7C 5C JMP L__0 #0", lines[8]);
            Assert.Equal("L__5 002C 00 00 00 00 NOP", lines[11]);
            Assert.Equal("L__6 0030 01 00 00 00 NOP", lines[12]);
            // A long whose address matches a header pointer is named after that pointer.
            Assert.Equal("     0034 32 00 00 00 PCURR", lines[13]);
            Assert.Equal("     0038 00 00 00 00 VBASE", lines[14]);
            Assert.Equal("     0040 00 00 00 00 DBASE", lines[16]);
            Assert.Equal("     0048 00 00 00 00 DCURR", lines[18]);
        }

        [Fact]
        public void EachOptionChangesTheListing()
        {
            // The options add up, so each assertion below depends on the settings made before it.
            this.formatter.DisplayLabelsAsText = false;
            // With text labels off, the label column shows the long's own hex address.
            Assert.Equal("0030 0030 01 00 00 00 NOP", this.Lines()[12]);
            Assert.Equal("0018 0018 06 0A BC A0 MOV 002C 0030", this.Lines()[6]);
            this.formatter.DisplayLabelHexAsAbsolute = false;
            // A relative label is the cog register index, not the file address.
            Assert.Equal("0000 0018 06 0A BC A0 MOV 0005 0006", this.Lines()[6]);
            this.formatter.DisplayLabelsAsText = true;
            // Each long's four bytes are shown in reverse order, most significant first.
            this.formatter.RemoveLittleEndian = true;
            Assert.Equal("L__0 0018 A0 BC 0A 06 MOV L__5 L__6", this.Lines()[6]);
            this.formatter.WantBinaryValues = true;
            Assert.Equal("L__0 0018 A0 BC 0A 06 10100000 10111100 00001010 00000110 MOV L__5 L__6", this.Lines()[6]);
            this.formatter.InterpretEverythingAsPASM = true;
            // Decoding the header as PASM turns its bytes into labelled instructions too.
            Assert.StartsWith("     0004 00 10 9A 6F 00000000 00010000 10011010 01101111 WRBYTE L_4D L_6F", this.Lines()[1]);
        }

        [Fact]
        public void LabelsOfAnEarlierListingDoNotStay()
        {
            string before = this.formatter.GetDisplayText();
            this.formatter.InterpretEverythingAsPASM = true;
            Assert.StartsWith("L_5A 0180", this.Lines()[0x60]);
            this.formatter.InterpretEverythingAsPASM = false;
            // Labels from the whole-image decode must not carry over once the option is cleared.
            Assert.Equal(before, this.formatter.GetDisplayText());
        }
    }
}
