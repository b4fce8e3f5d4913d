/*
 * Turns the raw bytes of an image file into the text of one listing line. Four bytes are assembled
 * little-endian into an int, which GetSplitOutPASMComponents slices into fixed-width binary-string
 * fields and picks a mnemonic for from the table. GetBinaryFileDisplayLine joins the optional
 * address, hex and binary columns, an optional decoded instruction, and tags for offsets that
 * match the given base pointers. The hex-string helpers turn a hex index into an absolute address
 * by scaling it by four from the data section start, returning -1 when parsing fails.
 */
namespace PropScriptBitInspector
{
    using System;
    using System.Globalization;
    using System.Text;

    public static class BinaryDataConverter
    {
        /// <summary>
        /// Absolute address of index 0 in ConvertIntegerInPASMAddressFormatToAbsoluteAddress; each
        /// index step adds 4 bytes.
        /// </summary>
        private const int DAT_SECTION_START = 0x18;
        /// <summary>
        /// Offsets below this are not decoded as instructions unless interpretEverythingAsPASM is
        /// set.
        /// </summary>
        private const int END_OF_HEADER = 0x10;

        /// <summary>
        /// Indexed by the 6-bit instruction field, so it must keep exactly 64 entries in this
        /// order. In a slash pair, the first name is used when the r flag is set and the second
        /// when it is clear.
        /// </summary>
        private static readonly string[] mnemonics = new string[]
        {
            "RDBYTE/WRBYTE", "RDWORD/WRWORD", "RDLONG/WRLONG", "HUBOP", "MUL", "MULS", "ENC", "ONES",
            "ROR", "ROL", "SHR", "SHL", "RCR", "RCL", "SAR", "REV",
            "MINS", "MAXS", "MIN", "MAX", "MOVS", "MOVD", "MOVI", "JMPRET/JMP",
            "AND/TEST", "ANDN/TESTN", "OR", "XOR", "MUXC", "MUXNC", "MUXZ", "MUXNZ",
            "ADD", "SUB/CMP", "ADDABS", "SUBABS", "SUMC", "SUMNC", "SUMZ", "SUMNZ",
            "MOV", "NEG", "ABS", "ABSNEG", "NEGC", "NEGNC", "NEGZ", "NEGNZ",
            "CMPS", "CMPSX", "ADDX", "SUBX/CMPX", "ADDS", "SUBS", "ADDSX", "SUBSX",
            "CMPSUB", "DJNZ", "TJNZ", "TJZ", "WAITPEQ", "WAITPNE", "WAITCNT", "WAITVID"
        };

        public static int ConvertOneLittleEndianByteToInteger(byte byte0)
        {
            return byte0;
        }

        public static int ConvertTwoLittleEndianBytesToInteger(byte byte0, byte byte1)
        {
            return byte0 | (byte1 << 8);
        }

        public static int ConvertFourLittleEndianBytesToInteger(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            // byte3 lands in the sign bit, so a byte3 of 0x80 or more yields a negative int.
            // Callers mask each field after shifting, so the fields still come out right.
            return byte0 | (byte1 << 8) | (byte2 << 16) | (byte3 << 24);
        }

        public static string PadWithLeadingZeros(string inputStr, int width)
        {
            return inputStr.PadLeft(width, '0');
        }

        public static string ConvertIntegerToHexStr(int value)
        {
            return value.ToString("X");
        }

        public static int ConvertHexStringToInteger(string hexString)
        {
            int value;
            // Accepts only bare hex digits, with no 0x prefix and no sign. On failure it returns
            // -1, which callers treat as the error marker.
            if (!int.TryParse(hexString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return -1;
            }
            return value;
        }

        public static int ConvertIntegerInPASMAddressFormatToAbsoluteAddress(int value)
        {
            // Example: index 3 gives 0x18 + 12 = 0x24.
            return DAT_SECTION_START + (4 * value);
        }

        public static int ConvertHexStringInPASMOffsetFormatToAbsoluteAddressAsInteger(string hexString)
        {
            int value = ConvertHexStringToInteger(hexString);
            // A failed parse is passed on as -1 instead of being scaled.
            if (value < 0)
            {
                return -1;
            }
            return ConvertIntegerInPASMAddressFormatToAbsoluteAddress(value);
        }

        public static void GetSplitOutPASMComponents(byte byte0, byte byte1, byte byte2, byte byte3, ref string code, ref string instr, ref string zcri, ref string con, ref string dest, ref string src)
        {
            // Fields from the top: bits 31-26 are the instruction, 25-22 zcri, 21-18 con, 17-9
            // dest and 8-0 src. Each is rendered as a zero-padded binary string of its own width.
            int value = ConvertFourLittleEndianBytesToInteger(byte0, byte1, byte2, byte3);
            int instrValue = (value >> 26) & 0x3f;
            int zcriValue = (value >> 22) & 0xf;
            instr = PadWithLeadingZeros(Convert.ToString(instrValue, 2), 6);
            zcri = PadWithLeadingZeros(Convert.ToString(zcriValue, 2), 4);
            con = PadWithLeadingZeros(Convert.ToString((value >> 18) & 0xf, 2), 4);
            dest = PadWithLeadingZeros(Convert.ToString((value >> 9) & 0x1ff, 2), 9);
            src = PadWithLeadingZeros(Convert.ToString(value & 0x1ff, 2), 9);
            string[] names = mnemonics[instrValue].Split('/');
            // The r flag is bit 1 of zcri, which is bit 23 of the word. Example: AND/TEST gives
            // TEST with r clear and AND with r set; single names are used as they stand.
            bool rSet = (zcriValue & 2) != 0;
            code = (rSet || (names.Length == 1)) ? names[0] : names[1];
        }

        public static string GetBinaryFileDisplayLine(bool interpretEverythingAsPASM, bool removeLittleEndian, byte byte0, byte byte1, byte byte2, byte byte3, bool wantProgramCounter, int offset, bool wantBinaryValues, bool wantPasmCodes, int initialProgramCounter, int variableBase, int stackBase, int initialStackCounter)
        {
            StringBuilder builder = new StringBuilder("^^^^");
            // Reversal affects only the hex and binary columns shown; the decoding below still
            // uses the original byte0..byte3 order.
            byte[] bytes = removeLittleEndian ? new byte[] { byte3, byte2, byte1, byte0 } : new byte[] { byte0, byte1, byte2, byte3 };
            if (wantProgramCounter)
            {
                builder.Append(" " + PadWithLeadingZeros(ConvertIntegerToHexStr(offset), 4));
            }
            foreach (byte b in bytes)
            {
                builder.Append(" " + b.ToString("X2"));
            }
            if (wantBinaryValues)
            {
                foreach (byte b in bytes)
                {
                    builder.Append(" " + PadWithLeadingZeros(Convert.ToString(b, 2), 8));
                }
            }
            // Without the override, only offsets from END_OF_HEADER up to but not including
            // initialProgramCounter are decoded.
            bool isPasm = interpretEverythingAsPASM || ((offset >= END_OF_HEADER) && (offset < initialProgramCounter));
            if (wantPasmCodes && isPasm)
            {
                string code = "";
                string instr = "";
                string zcri = "";
                string con = "";
                string dest = "";
                string src = "";
                GetSplitOutPASMComponents(byte0, byte1, byte2, byte3, ref code, ref instr, ref zcri, ref con, ref dest, ref src);
                // An all-zero con field is shown as NOP and its operands are left out.
                if (con == "0000")
                {
                    builder.Append(" NOP");
                }
                else
                {
                    builder.Append(" " + code);
                    builder.Append(" @" + ConvertIntegerToHexStr(Convert.ToInt32(dest, 2)));
                    // zcri[3] is the lowest bit of that field. When set, the source is shown with
                    // #; when clear, with @. Example: dest 0x1F0 and src 5 with that bit set give
                    // "@1F0 #5".
                    builder.Append((zcri[3] == '1') ? " #" : " @");
                    builder.Append(ConvertIntegerToHexStr(Convert.ToInt32(src, 2)));
                }
            }
            // These checks are independent, so one offset can carry several tags, appended in this
            // order.
            if (offset == initialProgramCounter)
            {
                builder.Append(" PCURR");
            }
            if (offset == variableBase)
            {
                builder.Append(" VBASE");
            }
            if (offset == stackBase)
            {
                builder.Append(" DBASE");
            }
            if (offset == initialStackCounter)
            {
                builder.Append(" DCURR");
            }
            return builder.ToString();
        }
    }
}
