/*
 * Main window of the viewer. It owns one BinaryFileFormatter that holds the loaded file and the
 * display options, shows the header values in read-only boxes and shows the listing in a rich text
 * box. Opening a file always clears first, then reads, and refreshes the display only on a zero
 * result. Each option checkbox copies every option into the formatter and regenerates the listing.
 * Moving the caret in the listing turns the caret's line into a byte offset, fetches the four
 * bytes there and hands them with the offset to ctlDisplayINSTR.
 */
namespace PropScriptBitInspector
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class frmMain : Form
    {
        private const string TITLE = "PropScriptBitInspector";

        /// <summary>
        /// A single instance is reused for every file; CloseFile calls Reset on it rather than
        /// replacing it.
        /// </summary>
        private BinaryFileFormatter binaryFileFormatter = new BinaryFileFormatter();
        private MenuStrip menuStripMain;
        private ToolStripMenuItem toolStripMenuItemFile;
        private ToolStripMenuItem toolStripMenuItemOpen;
        private ToolStripMenuItem toolStripMenuItemClose;
        private Label labelClockFreq;
        private TextBox textBoxClockFreq;
        private Label labelXTALMode;
        private TextBox textBoxXTALMode;
        private Label labelChecksum;
        private TextBox textBoxChecksum;
        private Label labelProgramBase;
        private TextBox textBoxProgramBase;
        private Label labelVariableBase;
        private TextBox textBoxVariableBase;
        private Label labelStackBase;
        private TextBox textBoxStackBase;
        private Label labelInitialProgramCounter;
        private TextBox textBoxInitialProgramCounter;
        private Label labelInitialStackCounter;
        private TextBox textBoxInitialStackCounter;
        private CheckBox checkBoxWantProgramCounter;
        private CheckBox checkBoxWantBinaryValues;
        private CheckBox checkBoxRemoveLittleEndian;
        private CheckBox checkBoxWantPasmCodes;
        private CheckBox checkBoxDisplayLabelsAsText;
        private CheckBox checkBoxDisplayLabelHexAsAbsolute;
        private CheckBox checkBoxInterpretEverythingAsPASM;
        private CheckBox checkBoxAddrFieldVisible;
        private ctlDisplayINSTR ctlDisplayINSTR;
        private RichTextBox richTextBoxListing;

        public frmMain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each checkbox gets its Checked default before its CheckedChanged handler is attached, so
        /// no handler runs during construction. ctlDisplayINSTR must be created before
        /// checkBoxAddrFieldVisible reads its default from that instance.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStripMain = new MenuStrip();
            this.toolStripMenuItemFile = new ToolStripMenuItem();
            this.toolStripMenuItemOpen = new ToolStripMenuItem();
            this.toolStripMenuItemClose = new ToolStripMenuItem();
            this.labelClockFreq = new Label();
            this.textBoxClockFreq = new TextBox();
            this.labelXTALMode = new Label();
            this.textBoxXTALMode = new TextBox();
            this.labelChecksum = new Label();
            this.textBoxChecksum = new TextBox();
            this.labelProgramBase = new Label();
            this.textBoxProgramBase = new TextBox();
            this.labelVariableBase = new Label();
            this.textBoxVariableBase = new TextBox();
            this.labelStackBase = new Label();
            this.textBoxStackBase = new TextBox();
            this.labelInitialProgramCounter = new Label();
            this.textBoxInitialProgramCounter = new TextBox();
            this.labelInitialStackCounter = new Label();
            this.textBoxInitialStackCounter = new TextBox();
            this.checkBoxWantProgramCounter = new CheckBox();
            this.checkBoxWantBinaryValues = new CheckBox();
            this.checkBoxRemoveLittleEndian = new CheckBox();
            this.checkBoxWantPasmCodes = new CheckBox();
            this.checkBoxDisplayLabelsAsText = new CheckBox();
            this.checkBoxDisplayLabelHexAsAbsolute = new CheckBox();
            this.checkBoxInterpretEverythingAsPASM = new CheckBox();
            this.checkBoxAddrFieldVisible = new CheckBox();
            this.ctlDisplayINSTR = new ctlDisplayINSTR();
            this.richTextBoxListing = new RichTextBox();
            this.menuStripMain.SuspendLayout();
            base.SuspendLayout();
            this.menuStripMain.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItemFile });
            this.menuStripMain.Location = new Point(0, 0);
            this.menuStripMain.Name = "menuStripMain";
            this.menuStripMain.Size = new Size(0x3c0, 0x18);
            this.menuStripMain.TabIndex = 0;
            this.toolStripMenuItemFile.DropDownItems.AddRange(new ToolStripItem[] { this.toolStripMenuItemOpen, this.toolStripMenuItemClose });
            this.toolStripMenuItemFile.Name = "toolStripMenuItemFile";
            this.toolStripMenuItemFile.Text = "&File";
            this.toolStripMenuItemOpen.Name = "toolStripMenuItemOpen";
            this.toolStripMenuItemOpen.Text = "&Open...";
            this.toolStripMenuItemOpen.Click += new EventHandler(this.toolStripMenuItemOpen_Click);
            this.toolStripMenuItemClose.Name = "toolStripMenuItemClose";
            this.toolStripMenuItemClose.Text = "&Close";
            this.toolStripMenuItemClose.Click += new EventHandler(this.toolStripMenuItemClose_Click);
            this.labelClockFreq.AutoSize = true;
            this.labelClockFreq.Location = new Point(12, 0x23);
            this.labelClockFreq.Name = "labelClockFreq";
            this.labelClockFreq.Text = "Clock Frequency:";
            this.textBoxClockFreq.Location = new Point(0x8c, 0x20);
            this.textBoxClockFreq.Name = "textBoxClockFreq";
            this.textBoxClockFreq.ReadOnly = true;
            this.textBoxClockFreq.Size = new Size(0x64, 20);
            this.textBoxClockFreq.TabIndex = 1;
            this.labelXTALMode.AutoSize = true;
            this.labelXTALMode.Location = new Point(12, 0x3b);
            this.labelXTALMode.Name = "labelXTALMode";
            this.labelXTALMode.Text = "Clock Mode:";
            this.textBoxXTALMode.Location = new Point(0x8c, 0x38);
            this.textBoxXTALMode.Name = "textBoxXTALMode";
            this.textBoxXTALMode.ReadOnly = true;
            this.textBoxXTALMode.Size = new Size(0x64, 20);
            this.textBoxXTALMode.TabIndex = 2;
            this.labelChecksum.AutoSize = true;
            this.labelChecksum.Location = new Point(12, 0x53);
            this.labelChecksum.Name = "labelChecksum";
            this.labelChecksum.Text = "Checksum:";
            this.textBoxChecksum.Location = new Point(0x8c, 0x50);
            this.textBoxChecksum.Name = "textBoxChecksum";
            this.textBoxChecksum.ReadOnly = true;
            this.textBoxChecksum.Size = new Size(0x64, 20);
            this.textBoxChecksum.TabIndex = 3;
            this.labelProgramBase.AutoSize = true;
            this.labelProgramBase.Location = new Point(12, 0x6b);
            this.labelProgramBase.Name = "labelProgramBase";
            this.labelProgramBase.Text = "Program Base (PBASE):";
            this.textBoxProgramBase.Location = new Point(0x8c, 0x68);
            this.textBoxProgramBase.Name = "textBoxProgramBase";
            this.textBoxProgramBase.ReadOnly = true;
            this.textBoxProgramBase.Size = new Size(0x64, 20);
            this.textBoxProgramBase.TabIndex = 4;
            this.labelVariableBase.AutoSize = true;
            this.labelVariableBase.Location = new Point(12, 0x83);
            this.labelVariableBase.Name = "labelVariableBase";
            this.labelVariableBase.Text = "Variable Base (VBASE):";
            this.textBoxVariableBase.Location = new Point(0x8c, 0x80);
            this.textBoxVariableBase.Name = "textBoxVariableBase";
            this.textBoxVariableBase.ReadOnly = true;
            this.textBoxVariableBase.Size = new Size(0x64, 20);
            this.textBoxVariableBase.TabIndex = 5;
            this.labelStackBase.AutoSize = true;
            this.labelStackBase.Location = new Point(12, 0x9b);
            this.labelStackBase.Name = "labelStackBase";
            this.labelStackBase.Text = "Stack Base (DBASE):";
            this.textBoxStackBase.Location = new Point(0x8c, 0x98);
            this.textBoxStackBase.Name = "textBoxStackBase";
            this.textBoxStackBase.ReadOnly = true;
            this.textBoxStackBase.Size = new Size(0x64, 20);
            this.textBoxStackBase.TabIndex = 6;
            this.labelInitialProgramCounter.AutoSize = true;
            this.labelInitialProgramCounter.Location = new Point(12, 0xb3);
            this.labelInitialProgramCounter.Name = "labelInitialProgramCounter";
            this.labelInitialProgramCounter.Text = "Initial PC (PCURR):";
            this.textBoxInitialProgramCounter.Location = new Point(0x8c, 0xb0);
            this.textBoxInitialProgramCounter.Name = "textBoxInitialProgramCounter";
            this.textBoxInitialProgramCounter.ReadOnly = true;
            this.textBoxInitialProgramCounter.Size = new Size(0x64, 20);
            this.textBoxInitialProgramCounter.TabIndex = 7;
            this.labelInitialStackCounter.AutoSize = true;
            this.labelInitialStackCounter.Location = new Point(12, 0xcb);
            this.labelInitialStackCounter.Name = "labelInitialStackCounter";
            this.labelInitialStackCounter.Text = "Initial SP (DCURR):";
            this.textBoxInitialStackCounter.Location = new Point(0x8c, 200);
            this.textBoxInitialStackCounter.Name = "textBoxInitialStackCounter";
            this.textBoxInitialStackCounter.ReadOnly = true;
            this.textBoxInitialStackCounter.Size = new Size(0x64, 20);
            this.textBoxInitialStackCounter.TabIndex = 8;
            this.checkBoxWantProgramCounter.AutoSize = true;
            this.checkBoxWantProgramCounter.Checked = BinaryFileFormatter.DEFAULT_WANT_PROGRAM_COUNTER;
            this.checkBoxWantProgramCounter.Location = new Point(0x10e, 0x20);
            this.checkBoxWantProgramCounter.Name = "checkBoxWantProgramCounter";
            this.checkBoxWantProgramCounter.TabIndex = 9;
            this.checkBoxWantProgramCounter.Text = "Show address";
            this.checkBoxWantProgramCounter.CheckedChanged += new EventHandler(this.checkBoxOption_CheckedChanged);
            this.checkBoxWantBinaryValues.AutoSize = true;
            this.checkBoxWantBinaryValues.Checked = BinaryFileFormatter.DEFAULT_WANT_BINARY_VALUES;
            this.checkBoxWantBinaryValues.Location = new Point(0x10e, 0x38);
            this.checkBoxWantBinaryValues.Name = "checkBoxWantBinaryValues";
            this.checkBoxWantBinaryValues.TabIndex = 10;
            this.checkBoxWantBinaryValues.Text = "Show binary values";
            this.checkBoxWantBinaryValues.CheckedChanged += new EventHandler(this.checkBoxOption_CheckedChanged);
            this.checkBoxRemoveLittleEndian.AutoSize = true;
            this.checkBoxRemoveLittleEndian.Checked = BinaryFileFormatter.DEFAULT_REMOVE_LITTLE_ENDIAN;
            this.checkBoxRemoveLittleEndian.Location = new Point(0x10e, 0x50);
            this.checkBoxRemoveLittleEndian.Name = "checkBoxRemoveLittleEndian";
            this.checkBoxRemoveLittleEndian.TabIndex = 11;
            this.checkBoxRemoveLittleEndian.Text = "Most significant byte first";
            this.checkBoxRemoveLittleEndian.CheckedChanged += new EventHandler(this.checkBoxOption_CheckedChanged);
            this.checkBoxWantPasmCodes.AutoSize = true;
            this.checkBoxWantPasmCodes.Checked = BinaryFileFormatter.DEFAULT_WANT_PASM_CODES;
            this.checkBoxWantPasmCodes.Location = new Point(0x10e, 0x68);
            this.checkBoxWantPasmCodes.Name = "checkBoxWantPasmCodes";
            this.checkBoxWantPasmCodes.TabIndex = 12;
            this.checkBoxWantPasmCodes.Text = "Show PASM codes";
            this.checkBoxWantPasmCodes.CheckedChanged += new EventHandler(this.checkBoxOption_CheckedChanged);
            this.checkBoxDisplayLabelsAsText.AutoSize = true;
            this.checkBoxDisplayLabelsAsText.Checked = BinaryFileFormatter.DEFAULT_DISPLAY_LABELS_AS_TEXT;
            this.checkBoxDisplayLabelsAsText.Location = new Point(0x10e, 0x80);
            this.checkBoxDisplayLabelsAsText.Name = "checkBoxDisplayLabelsAsText";
            this.checkBoxDisplayLabelsAsText.TabIndex = 13;
            this.checkBoxDisplayLabelsAsText.Text = "Labels as text";
            this.checkBoxDisplayLabelsAsText.CheckedChanged += new EventHandler(this.checkBoxOption_CheckedChanged);
            this.checkBoxDisplayLabelHexAsAbsolute.AutoSize = true;
            this.checkBoxDisplayLabelHexAsAbsolute.Checked = BinaryFileFormatter.DEFAULT_DISPLAY_LABEL_HEX_AS_ABSOLUTE;
            this.checkBoxDisplayLabelHexAsAbsolute.Location = new Point(0x10e, 0x98);
            this.checkBoxDisplayLabelHexAsAbsolute.Name = "checkBoxDisplayLabelHexAsAbsolute";
            this.checkBoxDisplayLabelHexAsAbsolute.TabIndex = 14;
            this.checkBoxDisplayLabelHexAsAbsolute.Text = "Hex labels as absolute address";
            this.checkBoxDisplayLabelHexAsAbsolute.CheckedChanged += new EventHandler(this.checkBoxOption_CheckedChanged);
            this.checkBoxInterpretEverythingAsPASM.AutoSize = true;
            this.checkBoxInterpretEverythingAsPASM.Checked = BinaryFileFormatter.DEFAULT_INTERPRET_EVERYTHING_AS_PASM;
            this.checkBoxInterpretEverythingAsPASM.Location = new Point(0x10e, 0xb0);
            this.checkBoxInterpretEverythingAsPASM.Name = "checkBoxInterpretEverythingAsPASM";
            this.checkBoxInterpretEverythingAsPASM.TabIndex = 15;
            this.checkBoxInterpretEverythingAsPASM.Text = "Interpret everything as PASM";
            this.checkBoxInterpretEverythingAsPASM.CheckedChanged += new EventHandler(this.checkBoxOption_CheckedChanged);
            this.checkBoxAddrFieldVisible.AutoSize = true;
            this.checkBoxAddrFieldVisible.Checked = this.ctlDisplayINSTR.DEFAULT_ADDRFIELD_VISIBLE;
            this.checkBoxAddrFieldVisible.Location = new Point(0x10e, 200);
            this.checkBoxAddrFieldVisible.Name = "checkBoxAddrFieldVisible";
            this.checkBoxAddrFieldVisible.TabIndex = 0x10;
            this.checkBoxAddrFieldVisible.Text = "Show instruction address";
            this.checkBoxAddrFieldVisible.CheckedChanged += new EventHandler(this.checkBoxAddrFieldVisible_CheckedChanged);
            this.ctlDisplayINSTR.Location = new Point(0x1c2, 0x20);
            this.ctlDisplayINSTR.Name = "ctlDisplayINSTR";
            this.ctlDisplayINSTR.TabIndex = 0x11;
            this.richTextBoxListing.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.richTextBoxListing.Font = new Font(FontFamily.GenericMonospace, 9f);
            this.richTextBoxListing.Location = new Point(12, 0xe6);
            this.richTextBoxListing.Name = "richTextBoxListing";
            this.richTextBoxListing.ReadOnly = true;
            this.richTextBoxListing.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
            this.richTextBoxListing.Size = new Size(0x3a8, 0x17a);
            this.richTextBoxListing.TabIndex = 0x12;
            this.richTextBoxListing.WordWrap = false;
            this.richTextBoxListing.SelectionChanged += new EventHandler(this.richTextBoxListing_SelectionChanged);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x3c0, 0x26c);
            base.Controls.Add(this.richTextBoxListing);
            base.Controls.Add(this.ctlDisplayINSTR);
            base.Controls.Add(this.checkBoxAddrFieldVisible);
            base.Controls.Add(this.checkBoxInterpretEverythingAsPASM);
            base.Controls.Add(this.checkBoxDisplayLabelHexAsAbsolute);
            base.Controls.Add(this.checkBoxDisplayLabelsAsText);
            base.Controls.Add(this.checkBoxWantPasmCodes);
            base.Controls.Add(this.checkBoxRemoveLittleEndian);
            base.Controls.Add(this.checkBoxWantBinaryValues);
            base.Controls.Add(this.checkBoxWantProgramCounter);
            base.Controls.Add(this.textBoxInitialStackCounter);
            base.Controls.Add(this.labelInitialStackCounter);
            base.Controls.Add(this.textBoxInitialProgramCounter);
            base.Controls.Add(this.labelInitialProgramCounter);
            base.Controls.Add(this.textBoxStackBase);
            base.Controls.Add(this.labelStackBase);
            base.Controls.Add(this.textBoxVariableBase);
            base.Controls.Add(this.labelVariableBase);
            base.Controls.Add(this.textBoxProgramBase);
            base.Controls.Add(this.labelProgramBase);
            base.Controls.Add(this.textBoxChecksum);
            base.Controls.Add(this.labelChecksum);
            base.Controls.Add(this.textBoxXTALMode);
            base.Controls.Add(this.labelXTALMode);
            base.Controls.Add(this.textBoxClockFreq);
            base.Controls.Add(this.labelClockFreq);
            base.Controls.Add(this.menuStripMain);
            base.MainMenuStrip = this.menuStripMain;
            base.Name = "frmMain";
            base.Text = TITLE;
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public int OpenFile(string fileName, ref string errStr)
        {
            // Clears the previous file and the display first. If the read returns nonzero,
            // ShowFile is not called again, so the window keeps the cleared state and the caller
            // reports the error.
            this.CloseFile();
            int result = this.binaryFileFormatter.ReadFileIntoMemory(fileName, ref errStr);
            if (result == 0)
            {
                this.ShowFile();
            }
            return result;
        }

        private void CloseFile()
        {
            this.binaryFileFormatter.Reset();
            // Runs after Reset, so the title, boxes and listing show the emptied formatter.
            this.ShowFile();
            this.ctlDisplayINSTR.Reset();
        }

        private void ShowFile()
        {
            // An empty BinaryFileName means nothing is loaded, so the title is shown without a
            // file name.
            this.Text = (this.binaryFileFormatter.BinaryFileName.Length == 0) ? TITLE : (TITLE + " - " + this.binaryFileFormatter.BinaryFileName);
            this.textBoxClockFreq.Text = this.binaryFileFormatter.GetClockFreq();
            this.textBoxXTALMode.Text = this.binaryFileFormatter.GetXTALMode();
            this.textBoxChecksum.Text = this.binaryFileFormatter.GetChecksum();
            this.textBoxProgramBase.Text = this.binaryFileFormatter.GetProgramBaseAsStr();
            this.textBoxVariableBase.Text = this.binaryFileFormatter.GetVariableBaseAsStr();
            this.textBoxStackBase.Text = this.binaryFileFormatter.GetStackBaseAsStr();
            this.textBoxInitialProgramCounter.Text = this.binaryFileFormatter.GetInitialProgramCounterAsStr();
            this.textBoxInitialStackCounter.Text = this.binaryFileFormatter.GetInitialStackCounterAsStr();
            this.richTextBoxListing.Text = this.binaryFileFormatter.GetDisplayText();
        }

        private void toolStripMenuItemOpen_Click(object sender, EventArgs e)
        {
            string errStr = "";
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // Names of files that do not exist are accepted here. Such failures show up as
                // OpenFile's nonzero result, and errStr is shown in a message box.
                dialog.CheckFileExists = false;
                dialog.Filter = "Propeller images (*.binary;*.eeprom)|*.binary;*.eeprom|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                int result = this.OpenFile(dialog.FileName, ref errStr);
                if (result != 0)
                {
                    MessageBox.Show(this, "Error " + result + ": " + errStr, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void toolStripMenuItemClose_Click(object sender, EventArgs e)
        {
            this.CloseFile();
        }

        /// <summary>
        /// Shared by seven checkboxes. It copies all seven states each time, not just the sender's,
        /// so the formatter always matches every box, and then rebuilds the whole listing text.
        /// </summary>
        private void checkBoxOption_CheckedChanged(object sender, EventArgs e)
        {
            this.binaryFileFormatter.WantProgramCounter = this.checkBoxWantProgramCounter.Checked;
            this.binaryFileFormatter.WantBinaryValues = this.checkBoxWantBinaryValues.Checked;
            this.binaryFileFormatter.RemoveLittleEndian = this.checkBoxRemoveLittleEndian.Checked;
            this.binaryFileFormatter.WantPasmCodes = this.checkBoxWantPasmCodes.Checked;
            this.binaryFileFormatter.DisplayLabelsAsText = this.checkBoxDisplayLabelsAsText.Checked;
            this.binaryFileFormatter.DisplayLabelHexAsAbsolute = this.checkBoxDisplayLabelHexAsAbsolute.Checked;
            this.binaryFileFormatter.InterpretEverythingAsPASM = this.checkBoxInterpretEverythingAsPASM.Checked;
            this.richTextBoxListing.Text = this.binaryFileFormatter.GetDisplayText();
        }

        private void checkBoxAddrFieldVisible_CheckedChanged(object sender, EventArgs e)
        {
            this.ctlDisplayINSTR.AddrFieldVisible = this.checkBoxAddrFieldVisible.Checked;
        }

        private void richTextBoxListing_SelectionChanged(object sender, EventArgs e)
        {
            byte byte0 = 0;
            byte byte1 = 0;
            byte byte2 = 0;
            byte byte3 = 0;
            // Caret moves are ignored while no file is loaded, because there are no bytes to
            // fetch.
            if (this.binaryFileFormatter.BinaryFileName.Length == 0)
            {
                return;
            }
            int offset = 4 * this.richTextBoxListing.GetLineFromCharIndex(this.richTextBoxListing.SelectionStart);
            this.binaryFileFormatter.GetBytesAtOffset(offset, ref byte0, ref byte1, ref byte2, ref byte3);
            this.ctlDisplayINSTR.SetDisplay(offset, byte0, byte1, byte2, byte3);
        }
    }
}
