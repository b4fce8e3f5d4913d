/*
 * Shows one 32-bit instruction word split into its fields, in read-only text boxes. SetDisplay
 * hands the four bytes to BinaryDataConverter.GetSplitOutPASMComponents and copies the returned
 * strings into the boxes. It then derives hex and absolute-address views of the DEST and SRC
 * binary strings. Reset blanks every box, and AddrFieldVisible shows or hides the address box
 * together with its caption.
 */
namespace PropScriptBitInspector
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ctlDisplayINSTR : UserControl
    {
        private IContainer components;
        private Label label13;
        private Label label12;
        private TextBox textBoxSRCAddr;
        private TextBox textBoxSRCHex;
        private TextBox textBoxDESTAddr;
        private TextBox textBoxDESTHex;
        private Label label11;
        private TextBox textBoxCode;
        private Label label10;
        private Label label9;
        private Label label8;
        private Label label7;
        private Label label6;
        private TextBox textBoxSRC;
        private TextBox textBoxDEST;
        private TextBox textBoxCON;
        private TextBox textBoxZCRI;
        private TextBox textBoxINSTR;
        private TextBox textBoxLineNumber;
        private Label labelAddr;
        public bool DEFAULT_ADDRFIELD_VISIBLE = true;

        public ctlDisplayINSTR()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting the value changes the address box and its caption together; the getter reads
        /// only the box.
        /// </summary>
        public bool AddrFieldVisible
        {
            set
            {
                this.textBoxLineNumber.Visible = value;
                this.labelAddr.Visible = value;
            }
            get
            {
                return this.textBoxLineNumber.Visible;
            }
        }

        /// <summary>
        /// Disposes designer-created components before the base control releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label13 = new Label();
            this.label12 = new Label();
            this.textBoxSRCAddr = new TextBox();
            this.textBoxSRCHex = new TextBox();
            this.textBoxDESTAddr = new TextBox();
            this.textBoxDESTHex = new TextBox();
            this.label11 = new Label();
            this.textBoxCode = new TextBox();
            this.label10 = new Label();
            this.label9 = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.label6 = new Label();
            this.textBoxSRC = new TextBox();
            this.textBoxDEST = new TextBox();
            this.textBoxCON = new TextBox();
            this.textBoxZCRI = new TextBox();
            this.textBoxINSTR = new TextBox();
            this.textBoxLineNumber = new TextBox();
            this.labelAddr = new Label();
            base.SuspendLayout();
            this.label13.AutoSize = true;
            this.label13.Location = new Point(160, 0x48);
            this.label13.Name = "label13";
            this.label13.Size = new Size(110, 13);
            this.label13.TabIndex = 0x49;
            this.label13.Text = "Absolute Hex Addr -->";
            this.label13.TextAlign = ContentAlignment.MiddleRight;
            this.label12.AutoSize = true;
            this.label12.Location = new Point(0xd3, 0x2e);
            this.label12.Name = "label12";
            this.label12.Size = new Size(0x3b, 13);
            this.label12.TabIndex = 0x48;
            this.label12.Text = "Hex Val -->";
            this.label12.TextAlign = ContentAlignment.MiddleRight;
            this.textBoxSRCAddr.Location = new Point(0x181, 0x45);
            this.textBoxSRCAddr.Name = "textBoxSRCAddr";
            this.textBoxSRCAddr.ReadOnly = true;
            this.textBoxSRCAddr.Size = new Size(0x65, 20);
            this.textBoxSRCAddr.TabIndex = 0x47;
            this.textBoxSRCHex.Location = new Point(0x181, 0x2b);
            this.textBoxSRCHex.Name = "textBoxSRCHex";
            this.textBoxSRCHex.ReadOnly = true;
            this.textBoxSRCHex.Size = new Size(0x65, 20);
            this.textBoxSRCHex.TabIndex = 70;
            this.textBoxDESTAddr.Location = new Point(0x114, 0x45);
            this.textBoxDESTAddr.Name = "textBoxDESTAddr";
            this.textBoxDESTAddr.ReadOnly = true;
            this.textBoxDESTAddr.Size = new Size(0x65, 20);
            this.textBoxDESTAddr.TabIndex = 0x45;
            this.textBoxDESTHex.Location = new Point(0x114, 0x2b);
            this.textBoxDESTHex.Name = "textBoxDESTHex";
            this.textBoxDESTHex.ReadOnly = true;
            this.textBoxDESTHex.Size = new Size(0x65, 20);
            this.textBoxDESTHex.TabIndex = 0x44;
            this.label11.AutoSize = true;
            this.label11.Location = new Point(0x11, 1);
            this.label11.Name = "label11";
            this.label11.Size = new Size(0x20, 13);
            this.label11.TabIndex = 0x43;
            this.label11.Text = "Code";
            this.textBoxCode.Location = new Point(1, 0x11);
            this.textBoxCode.Name = "textBoxCode";
            this.textBoxCode.ReadOnly = true;
            this.textBoxCode.Size = new Size(0x40, 20);
            this.textBoxCode.TabIndex = 0x42;
            this.label10.AutoSize = true;
            this.label10.Location = new Point(0x1a5, 1);
            this.label10.Name = "label10";
            this.label10.Size = new Size(0x1d, 13);
            this.label10.TabIndex = 0x41;
            this.label10.Text = "SRC";
            this.label9.AutoSize = true;
            this.label9.Location = new Point(0x134, 1);
            this.label9.Name = "label9";
            this.label9.Size = new Size(0x24, 13);
            this.label9.TabIndex = 0x40;
            this.label9.Text = "DEST";
            this.label8.AutoSize = true;
            this.label8.Location = new Point(0xe0, 1);
            this.label8.Name = "label8";
            this.label8.Size = new Size(30, 13);
            this.label8.TabIndex = 0x3f;
            this.label8.Text = "CON";
            this.label7.AutoSize = true;
            this.label7.Location = new Point(0xa1, 1);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x20, 13);
            this.label7.TabIndex = 0x3e;
            this.label7.Text = "ZCRI";
            this.label6.AutoSize = true;
            this.label6.Location = new Point(0x5b, 1);
            this.label6.Name = "label6";
            this.label6.Size = new Size(40, 13);
            this.label6.TabIndex = 0x3d;
            this.label6.Text = "INSTR";
            this.textBoxSRC.Location = new Point(0x181, 0x11);
            this.textBoxSRC.Name = "textBoxSRC";
            this.textBoxSRC.ReadOnly = true;
            this.textBoxSRC.Size = new Size(0x65, 20);
            this.textBoxSRC.TabIndex = 60;
            this.textBoxDEST.Location = new Point(0x114, 0x11);
            this.textBoxDEST.Name = "textBoxDEST";
            this.textBoxDEST.ReadOnly = true;
            this.textBoxDEST.Size = new Size(0x65, 20);
            this.textBoxDEST.TabIndex = 0x3b;
            this.textBoxCON.Location = new Point(0xd4, 0x11);
            this.textBoxCON.Name = "textBoxCON";
            this.textBoxCON.ReadOnly = true;
            this.textBoxCON.Size = new Size(0x3a, 20);
            this.textBoxCON.TabIndex = 0x3a;
            this.textBoxZCRI.Location = new Point(0x94, 0x11);
            this.textBoxZCRI.Name = "textBoxZCRI";
            this.textBoxZCRI.ReadOnly = true;
            this.textBoxZCRI.Size = new Size(0x3a, 20);
            this.textBoxZCRI.TabIndex = 0x39;
            this.textBoxINSTR.Location = new Point(80, 0x11);
            this.textBoxINSTR.Name = "textBoxINSTR";
            this.textBoxINSTR.ReadOnly = true;
            this.textBoxINSTR.Size = new Size(0x3e, 20);
            this.textBoxINSTR.TabIndex = 0x38;
            this.textBoxLineNumber.Location = new Point(0x4e, 0x37);
            this.textBoxLineNumber.Name = "textBoxLineNumber";
            this.textBoxLineNumber.ReadOnly = true;
            this.textBoxLineNumber.Size = new Size(0x40, 20);
            this.textBoxLineNumber.TabIndex = 0x4a;
            this.labelAddr.AutoSize = true;
            this.labelAddr.Location = new Point(0x2c, 0x3a);
            this.labelAddr.Name = "labelAddr";
            this.labelAddr.Size = new Size(0x20, 13);
            this.labelAddr.TabIndex = 0x4b;
            this.labelAddr.Text = "Addr:";
            this.labelAddr.TextAlign = ContentAlignment.MiddleRight;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.labelAddr);
            base.Controls.Add(this.textBoxLineNumber);
            base.Controls.Add(this.label13);
            base.Controls.Add(this.label12);
            base.Controls.Add(this.textBoxSRCAddr);
            base.Controls.Add(this.textBoxSRCHex);
            base.Controls.Add(this.textBoxDESTAddr);
            base.Controls.Add(this.textBoxDESTHex);
            base.Controls.Add(this.label11);
            base.Controls.Add(this.textBoxCode);
            base.Controls.Add(this.label10);
            base.Controls.Add(this.label9);
            base.Controls.Add(this.label8);
            base.Controls.Add(this.label7);
            base.Controls.Add(this.label6);
            base.Controls.Add(this.textBoxSRC);
            base.Controls.Add(this.textBoxDEST);
            base.Controls.Add(this.textBoxCON);
            base.Controls.Add(this.textBoxZCRI);
            base.Controls.Add(this.textBoxINSTR);
            base.Name = "ctlDisplayINSTR";
            base.Size = new Size(0x1eb, 0x5e);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Blanks all eleven text boxes and leaves the caption labels untouched.
        /// </summary>
        public void Reset()
        {
            this.textBoxCode.Text = "";
            this.textBoxCON.Text = "";
            this.textBoxDEST.Text = "";
            this.textBoxSRC.Text = "";
            this.textBoxZCRI.Text = "";
            this.textBoxINSTR.Text = "";
            this.textBoxLineNumber.Text = "";
            this.textBoxDESTHex.Text = "";
            this.textBoxDESTAddr.Text = "";
            this.textBoxSRCHex.Text = "";
            this.textBoxSRCAddr.Text = "";
        }

        /// <summary>
        /// lineNumber is shown as four upper-case hex digits, so 20 becomes '0014'. DEST and SRC
        /// are read back from their boxes as base-2 strings: '10100' gives hex '14' in lower case,
        /// and its absolute address in upper case. When a string fails to parse, the catch puts '?'
        /// in both boxes for that field only, and the other field is still computed.
        /// </summary>
        public void SetDisplay(int lineNumber, byte byte0, byte byte1, byte byte2, byte byte3)
        {
            string instr = "";
            string zcri = "";
            string con = "";
            string dest = "";
            string src = "";
            string code = "";
            BinaryDataConverter.GetSplitOutPASMComponents(byte0, byte1, byte2, byte3, ref code, ref instr, ref zcri, ref con, ref dest, ref src);
            this.textBoxCode.Text = code;
            this.textBoxCON.Text = con;
            this.textBoxDEST.Text = dest;
            this.textBoxSRC.Text = src;
            this.textBoxZCRI.Text = zcri;
            this.textBoxINSTR.Text = instr;
            string hexString = Convert.ToString(lineNumber, 16);
            hexString = BinaryDataConverter.PadWithLeadingZeros(hexString.ToUpper(), 4);
            this.textBoxLineNumber.Text = hexString;
            try
            {
                int destValue = Convert.ToInt32(this.textBoxDEST.Text, 2);
                this.textBoxDESTHex.Text = Convert.ToString(destValue, 16);
                this.textBoxDESTAddr.Text = Convert.ToString(BinaryDataConverter.ConvertIntegerInPASMAddressFormatToAbsoluteAddress(destValue), 16).ToUpper();
            }
            catch
            {
                this.textBoxDESTHex.Text = "?";
                this.textBoxDESTAddr.Text = "?";
            }
            try
            {
                int srcValue = Convert.ToInt32(this.textBoxSRC.Text, 2);
                this.textBoxSRCHex.Text = Convert.ToString(srcValue, 16);
                this.textBoxSRCAddr.Text = Convert.ToString(BinaryDataConverter.ConvertIntegerInPASMAddressFormatToAbsoluteAddress(srcValue), 16).ToUpper();
            }
            catch
            {
                this.textBoxSRCHex.Text = "?";
                this.textBoxSRCAddr.Text = "?";
            }
        }
    }
}
