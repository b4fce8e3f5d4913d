/*
 * Loads a binary image into memory and turns it into text. Header getters decode fields from the
 * first 16 bytes, and GetDisplayText renders each whole 4-byte group as one line through
 * BinaryDataConverter. Rendering runs in passes that share labelArray: the lines are built, each
 * line's '@' tokens are recorded as labels at their absolute address, the labels are reformatted
 * by the display options, and then each line's '^^^^' marker and '@' references are replaced with
 * those labels. ReadFileIntoMemory must succeed before the getters return data; until then, and
 * after Reset, they return empty strings, -1 or zeros.
 */
namespace PropScriptBitInspector
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class BinaryFileFormatter
    {
        /// <summary>
        /// Defaults for the display options below. Each option field starts from its constant and
        /// is read only when GetDisplayText or MakeLabelsLookHumanReadable runs, so a change shows
        /// up on the next render.
        /// </summary>
        public const bool DEFAULT_WANT_PROGRAM_COUNTER = true;
        public const bool DEFAULT_WANT_BINARY_VALUES = false;
        public const bool DEFAULT_REMOVE_LITTLE_ENDIAN = false;
        public const bool DEFAULT_WANT_PASM_CODES = true;
        public const bool DEFAULT_DISPLAY_LABELS_AS_TEXT = true;
        public const bool DEFAULT_DISPLAY_LABEL_HEX_AS_ABSOLUTE = true;
        public const bool DEFAULT_INTERPRET_EVERYTHING_AS_PASM = false;

        private bool wantProgramCounter = DEFAULT_WANT_PROGRAM_COUNTER;
        private bool wantBinaryValues = DEFAULT_WANT_BINARY_VALUES;
        private bool wantPasmCodes = DEFAULT_WANT_PASM_CODES;
        private bool removeLittleEndian = DEFAULT_REMOVE_LITTLE_ENDIAN;
        private bool displayLabelsAsText = DEFAULT_DISPLAY_LABELS_AS_TEXT;
        private bool displayLabelHexAsAbsolute = DEFAULT_DISPLAY_LABEL_HEX_AS_ABSOLUTE;
        private bool interpretEverythingAsPASM = DEFAULT_INTERPRET_EVERYTHING_AS_PASM;
        private string binaryFileName;
        /// <summary>
        /// Whole file contents, replaced only when a read succeeds; null means nothing is loaded
        /// and makes every getter return its empty value.
        /// </summary>
        private byte[] binaryFileInMemory;
        /// <summary>
        /// Label text indexed by absolute address. GetDisplayText clears and refills it on every
        /// call, and RecordLabel and MakeLabelsLookHumanReadable only ever write indices below
        /// 0x200.
        /// </summary>
        private string[] labelArray = new string[0x202];

        public BinaryFileFormatter()
        {
        }

        /// <summary>
        /// Reports an empty string rather than null before any file has been read or after Reset.
        /// </summary>
        public string BinaryFileName
        {
            get
            {
                if (this.binaryFileName == null)
                {
                    return "";
                }
                return this.binaryFileName;
            }
        }

        public bool WantProgramCounter
        {
            get
            {
                return this.wantProgramCounter;
            }
            set
            {
                this.wantProgramCounter = value;
            }
        }

        public bool WantBinaryValues
        {
            get
            {
                return this.wantBinaryValues;
            }
            set
            {
                this.wantBinaryValues = value;
            }
        }

        public bool WantPasmCodes
        {
            get
            {
                return this.wantPasmCodes;
            }
            set
            {
                this.wantPasmCodes = value;
            }
        }

        public bool RemoveLittleEndian
        {
            get
            {
                return this.removeLittleEndian;
            }
            set
            {
                this.removeLittleEndian = value;
            }
        }

        public bool DisplayLabelsAsText
        {
            get
            {
                return this.displayLabelsAsText;
            }
            set
            {
                this.displayLabelsAsText = value;
            }
        }

        public bool DisplayLabelHexAsAbsolute
        {
            get
            {
                return this.displayLabelHexAsAbsolute;
            }
            set
            {
                this.displayLabelHexAsAbsolute = value;
            }
        }

        public bool InterpretEverythingAsPASM
        {
            get
            {
                return this.interpretEverythingAsPASM;
            }
            set
            {
                this.interpretEverythingAsPASM = value;
            }
        }

        /// <summary>
        /// Returns 0 on success, or an error code with errStr set: 101 for a null path, 102 for a
        /// missing file, 201 when opening or reading throws. On failure the previously loaded
        /// buffer and name stay as they were, because both are assigned only after ReadBytes
        /// returns.
        /// </summary>
        public int ReadFileIntoMemory(string fileToOpen, ref string errStr)
        {
            BinaryReader reader = null;
            FileStream stream = null;
            errStr = "";
            if (fileToOpen == null)
            {
                errStr = "fileToOpen == null";
                return 101;
            }
            if (!File.Exists(fileToOpen))
            {
                errStr = "File does not exist: " + fileToOpen;
                return 102;
            }
            try
            {
                // The size comes from FileInfo and is cast to int, and ReadBytes is asked for
                // exactly that many bytes.
                int length = (int) new FileInfo(fileToOpen).Length;
                stream = new FileStream(fileToOpen, FileMode.Open, FileAccess.Read);
                reader = new BinaryReader(stream);
                this.binaryFileInMemory = reader.ReadBytes(length);
                this.binaryFileName = fileToOpen;
            }
            catch (Exception exception)
            {
                errStr = "exception: " + exception.Message;
                return 201;
            }
            finally
            {
                // Runs on success and failure alike; either reference may still be null if its
                // construction failed before it was assigned.
                if (reader != null)
                {
                    reader.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// Copies four consecutive bytes starting at offset. All four outputs stay zero when no
        /// file is loaded or the group would run past the end; a 10-byte file gives zeros for
        /// offset 7, since 7 + 3 is not below 10.
        /// </summary>
        public void GetBytesAtOffset(int offset, ref byte byte0, ref byte byte1, ref byte byte2, ref byte byte3)
        {
            byte0 = 0;
            byte1 = 0;
            byte2 = 0;
            byte3 = 0;
            if (this.binaryFileInMemory == null)
            {
                return;
            }
            if (this.binaryFileInMemory.Length <= (offset + 3))
            {
                return;
            }
            byte0 = this.binaryFileInMemory[offset];
            byte1 = this.binaryFileInMemory[offset + 1];
            byte2 = this.binaryFileInMemory[offset + 2];
            byte3 = this.binaryFileInMemory[offset + 3];
        }

        /// <summary>
        /// Returns the whole file as CRLF-terminated lines, one per complete 4-byte group, or an
        /// empty string when nothing is loaded. The passes must run in this order: labels can only
        /// be named after every line's references are collected, and markers and references can
        /// only be filled once labelArray holds its final text.
        /// </summary>
        public string GetDisplayText()
        {
            string destAddr = null;
            string srcAddr = null;
            List<string> lines = new List<string>();
            StringBuilder builder = new StringBuilder();
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            // Clearing first keeps labels from an earlier render or an earlier file out of this
            // one.
            Array.Clear(this.labelArray, 0, this.labelArray.Length);
            // Stops while a full group remains, so leftover bytes are not shown: a 10-byte file
            // yields lines for offsets 0 and 4 only.
            for (int offset = 0; (offset + 3) < this.binaryFileInMemory.Length; offset += 4)
            {
                // Header values are passed for every line; for files shorter than 16 bytes they
                // are -1.
                string line = BinaryDataConverter.GetBinaryFileDisplayLine(this.InterpretEverythingAsPASM, this.RemoveLittleEndian, this.binaryFileInMemory[offset], this.binaryFileInMemory[offset + 1], this.binaryFileInMemory[offset + 2], this.binaryFileInMemory[offset + 3], this.WantProgramCounter, offset, this.wantBinaryValues, this.WantPasmCodes, this.GetInitialProgramCounterAsInt(), this.GetVariableBaseAsInt(), this.GetStackBaseAsInt(), this.GetInitialStackCounterAsInt());
                lines.Add(line + "\r\n");
            }
            // First pass: collect the destination and source references of every line, so a label
            // exists before any line that needs it, including lines earlier than the reference.
            for (int i = 0; i < lines.Count; i++)
            {
                this.GetDestAndSrcLabelAddrFromString(lines[i], ref destAddr, ref srcAddr);
                this.RecordLabel(destAddr);
                this.RecordLabel(srcAddr);
            }
            this.MakeLabelsLookHumanReadable();
            // Second pass: line i covers byte offset i * 4, which is also the labelArray index
            // that may name it.
            for (int i = 0; i < lines.Count; i++)
            {
                int address = i * 4;
                // Only the first 0x200 bytes (128 lines) can carry labels; later lines just get
                // the marker blanked.
                if (address >= 0x200)
                {
                    lines[i] = lines[i].Replace("^^^^", "    ");
                    continue;
                }
                if ((this.labelArray[address] == null) || (this.labelArray[address].Length == 0))
                {
                    lines[i] = lines[i].Replace("^^^^", "    ");
                }
                else
                {
                    lines[i] = lines[i].Replace("^^^^", this.labelArray[address]);
                }
                // The line is parsed again because destAddr and srcAddr still hold the last line
                // of the first pass.
                this.GetDestAndSrcLabelAddrFromString(lines[i], ref destAddr, ref srcAddr);
                lines[i] = this.ReplaceLabelReference(lines[i], destAddr);
                lines[i] = this.ReplaceLabelReference(lines[i], srcAddr);
            }
            for (int i = 0; i < lines.Count; i++)
            {
                builder.Append(lines[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Rewrites one '@' reference, covering every occurrence of '@' plus labelAddr in the line.
        /// Out-of-range targets keep the raw text, with '$' and the computed absolute address
        /// appended. Known targets become the label text, and anything else is shown as '@$' plus
        /// the raw text.
        /// </summary>
        private string ReplaceLabelReference(string line, string labelAddr)
        {
            if ((labelAddr == null) || (labelAddr.Length == 0))
            {
                return line;
            }
            int address = BinaryDataConverter.ConvertHexStringInPASMOffsetFormatToAbsoluteAddressAsInteger(labelAddr);
            if (address >= 0x200)
            {
                return line.Replace("@" + labelAddr, "@$" + labelAddr + " (badaddr->$" + BinaryDataConverter.ConvertIntegerToHexStr(address) + ")");
            }
            if ((this.labelArray[address] != null) && (this.labelArray[address].Length > 0))
            {
                return line.Replace("@" + labelAddr, this.labelArray[address]);
            }
            return line.Replace("@" + labelAddr, "@$" + labelAddr);
        }

        /// <summary>
        /// Rewrites each recorded label in place, once per render, according to DisplayLabelsAsText
        /// and DisplayLabelHexAsAbsolute. Until this runs, the entries hold the raw hex text
        /// captured from the lines.
        /// </summary>
        private void MakeLabelsLookHumanReadable()
        {
            for (int i = 0; i < 0x200; i++)
            {
                if ((this.labelArray[i] == null) || (this.labelArray[i].Length == 0))
                {
                    continue;
                }
                if (this.DisplayLabelsAsText)
                {
                    // Text labels get a prefix that depends on length: '1F' becomes 'L_1F' and '7'
                    // becomes 'L__7', while lengths other than 1, 2 and 13 are kept as captured.
                    if (this.labelArray[i].Length == 1)
                    {
                        this.labelArray[i] = "L__" + this.labelArray[i];
                    }
                    else if (this.labelArray[i].Length == 2)
                    {
                        this.labelArray[i] = "L_" + this.labelArray[i];
                    }
                    else if (this.labelArray[i].Length == 13)
                    {
                        this.labelArray[i] = "L" + this.labelArray[i];
                    }
                }
                else if (!this.DisplayLabelHexAsAbsolute)
                {
                    // Relative hex: the captured text is padded with leading zeros to four
                    // characters.
                    this.labelArray[i] = BinaryDataConverter.PadWithLeadingZeros(this.labelArray[i], 4);
                }
                else
                {
                    // Absolute hex: the captured text is parsed, mapped from its PASM address form
                    // to an absolute address, and formatted back to four hex digits.
                    int value = BinaryDataConverter.ConvertHexStringToInteger(this.labelArray[i]);
                    value = BinaryDataConverter.ConvertIntegerInPASMAddressFormatToAbsoluteAddress(value);
                    string hexString = BinaryDataConverter.ConvertIntegerToHexStr(value);
                    this.labelArray[i] = BinaryDataConverter.PadWithLeadingZeros(hexString, 4);
                }
            }
        }

        /// <summary>
        /// Stores the raw reference text at the absolute address it maps to. Null, empty or
        /// out-of-range references (below zero, or 0x200 and above) are ignored. When several
        /// references map to one address, the last one seen wins.
        /// </summary>
        private void RecordLabel(string labelIn)
        {
            if (labelIn == null)
            {
                return;
            }
            if (labelIn.Length == 0)
            {
                return;
            }
            int address = BinaryDataConverter.ConvertHexStringInPASMOffsetFormatToAbsoluteAddressAsInteger(labelIn);
            if (address < 0)
            {
                return;
            }
            if (address >= 0x200)
            {
                return;
            }
            try
            {
                this.labelArray[address] = labelIn;
            }
            catch (Exception)
            {
            }
        }

        private int GetDestAndSrcLabelAddrFromString(string inputStr, ref string destAddr, ref string srcAddr)
        {
            StringBuilder builder = new StringBuilder();
            bool collecting = false;
            destAddr = null;
            srcAddr = null;
            if (inputStr == null)
            {
                return 0;
            }
            if (inputStr.Length == 0)
            {
                return 0;
            }
            for (int i = 0; i < inputStr.Length; i++)
            {
                if (inputStr[i] == '@')
                {
                    collecting = true;
                    continue;
                }
                if (collecting && ((inputStr[i] == ' ') || (inputStr[i] == '\r') || (inputStr[i] == '\n')))
                {
                    collecting = false;
                    if (destAddr == null)
                    {
                        destAddr = builder.ToString();
                    }
                    else
                    {
                        srcAddr = builder.ToString();
                    }
                    // A fresh builder for each token keeps the second address from starting with
                    // the first one's characters.
                    builder = new StringBuilder();
                    continue;
                }
                if (collecting)
                {
                    builder.Append(inputStr[i]);
                }
            }
            if (destAddr != null)
            {
                return 1;
            }
            if (srcAddr != null)
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Decodes bytes 0-3 as a little-endian 32-bit value and returns it in decimal, unlike the
        /// other header getters, which return hex.
        /// </summary>
        public string GetClockFreq()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            // Every header getter needs the full 16-byte header and otherwise returns an empty
            // string or -1.
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            return BinaryDataConverter.ConvertFourLittleEndianBytesToInteger(this.binaryFileInMemory[0], this.binaryFileInMemory[1], this.binaryFileInMemory[2], this.binaryFileInMemory[3]).ToString();
        }

        public string GetProgramBaseAsStr()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            // Bytes 6 and 7 form a little-endian 16-bit value shown as four upper-case hex digits:
            // bytes 0x10, 0x00 give '0010'.
            int value = BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[6], this.binaryFileInMemory[7]);
            string hexString = Convert.ToString(value, 16);
            return BinaryDataConverter.PadWithLeadingZeros(hexString, 4).ToUpper();
        }

        /// <summary>
        /// Integer form of the same field, with -1 instead of an empty string when no full header
        /// is present.
        /// </summary>
        public int GetProgramBaseAsInt()
        {
            if (this.binaryFileInMemory == null)
            {
                return -1;
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return -1;
            }
            return BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[6], this.binaryFileInMemory[7]);
        }

        /// <summary>
        /// Same decoding as the program base, from bytes 8 and 9.
        /// </summary>
        public string GetVariableBaseAsStr()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            int value = BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[8], this.binaryFileInMemory[9]);
            string hexString = Convert.ToString(value, 16);
            return BinaryDataConverter.PadWithLeadingZeros(hexString, 4).ToUpper();
        }

        public int GetVariableBaseAsInt()
        {
            if (this.binaryFileInMemory == null)
            {
                return -1;
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return -1;
            }
            return BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[8], this.binaryFileInMemory[9]);
        }

        /// <summary>
        /// Same decoding, from bytes 10 and 11.
        /// </summary>
        public string GetStackBaseAsStr()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            int value = BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[10], this.binaryFileInMemory[11]);
            string hexString = Convert.ToString(value, 16);
            return BinaryDataConverter.PadWithLeadingZeros(hexString, 4).ToUpper();
        }

        public int GetStackBaseAsInt()
        {
            if (this.binaryFileInMemory == null)
            {
                return -1;
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return -1;
            }
            return BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[10], this.binaryFileInMemory[11]);
        }

        /// <summary>
        /// Same decoding, from bytes 12 and 13; the integer form also feeds every display line.
        /// </summary>
        public string GetInitialProgramCounterAsStr()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            int value = BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[12], this.binaryFileInMemory[13]);
            string hexString = Convert.ToString(value, 16);
            return BinaryDataConverter.PadWithLeadingZeros(hexString, 4).ToUpper();
        }

        public int GetInitialProgramCounterAsInt()
        {
            if (this.binaryFileInMemory == null)
            {
                return -1;
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return -1;
            }
            return BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[12], this.binaryFileInMemory[13]);
        }

        /// <summary>
        /// Same decoding, from bytes 14 and 15.
        /// </summary>
        public string GetInitialStackCounterAsStr()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            int value = BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[14], this.binaryFileInMemory[15]);
            string hexString = Convert.ToString(value, 16);
            return BinaryDataConverter.PadWithLeadingZeros(hexString, 4).ToUpper();
        }

        public int GetInitialStackCounterAsInt()
        {
            if (this.binaryFileInMemory == null)
            {
                return -1;
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return -1;
            }
            return BinaryDataConverter.ConvertTwoLittleEndianBytesToInteger(this.binaryFileInMemory[14], this.binaryFileInMemory[15]);
        }

        /// <summary>
        /// Byte 4 alone, as two upper-case hex digits; 0x6F gives '6F'.
        /// </summary>
        public string GetXTALMode()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            int value = BinaryDataConverter.ConvertOneLittleEndianByteToInteger(this.binaryFileInMemory[4]);
            string hexString = Convert.ToString(value, 16);
            return BinaryDataConverter.PadWithLeadingZeros(hexString, 2).ToUpper();
        }

        /// <summary>
        /// Byte 5, formatted the same way as GetXTALMode.
        /// </summary>
        public string GetChecksum()
        {
            if (this.binaryFileInMemory == null)
            {
                return "";
            }
            if (this.binaryFileInMemory.Length < 0x10)
            {
                return "";
            }
            int value = BinaryDataConverter.ConvertOneLittleEndianByteToInteger(this.binaryFileInMemory[5]);
            string hexString = Convert.ToString(value, 16);
            return BinaryDataConverter.PadWithLeadingZeros(hexString, 2).ToUpper();
        }

        /// <summary>
        /// Drops the loaded file so the getters return empty values again. labelArray is left alone
        /// because GetDisplayText clears it before use.
        /// </summary>
        public void Reset()
        {
            this.binaryFileName = null;
            this.binaryFileInMemory = null;
        }
    }
}
