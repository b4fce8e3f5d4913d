namespace PropScriptBitInspector.Tests
{
    using System.Windows.Forms;
    using Xunit;

    public class ctlDisplayINSTRTests
    {
        private readonly ctlDisplayINSTR control = new ctlDisplayINSTR();

        private string Text(string name)
        {
            return TestImage.Find<TextBox>(this.control, name).Text;
        }

        [Fact]
        public void SetDisplaySplitsTheLongIntoItsFields()
        {
            // The first argument is the address and the rest are the bytes in file order, so the
            // long is 0xA0BC0A06. Register addresses are 0x18 + 4 × register: 5 gives 2C.
            this.control.SetDisplay(0x18, 0x06, 0x0A, 0xBC, 0xA0);
            Assert.Equal("MOV", this.Text("textBoxCode"));
            Assert.Equal("101000", this.Text("textBoxINSTR"));
            Assert.Equal("0010", this.Text("textBoxZCRI"));
            Assert.Equal("1111", this.Text("textBoxCON"));
            Assert.Equal("000000101", this.Text("textBoxDEST"));
            Assert.Equal("000000110", this.Text("textBoxSRC"));
            Assert.Equal("5", this.Text("textBoxDESTHex"));
            Assert.Equal("2C", this.Text("textBoxDESTAddr"));
            Assert.Equal("30", this.Text("textBoxSRCAddr"));
            Assert.Equal("0018", this.Text("textBoxLineNumber"));
        }

        [Fact]
        public void TheRBitChoosesBetweenTwoMnemonics()
        {
            // 0x7C and 0xFC differ only in bit 23, the R bit. R = 0 gives JMP and R = 1 gives
            // JMPRET.
            this.control.SetDisplay(0, 0x00, 0x00, 0x7C, 0x5C);
            Assert.Equal("JMP", this.Text("textBoxCode"));
            this.control.SetDisplay(0, 0x00, 0x00, 0xFC, 0x5C);
            Assert.Equal("JMPRET", this.Text("textBoxCode"));
        }

        [Fact]
        public void ResetEmptiesEveryField()
        {
            this.control.SetDisplay(0x18, 0x06, 0x0A, 0xBC, 0xA0);
            this.control.Reset();
            // Only direct children are checked.
            foreach (Control child in this.control.Controls)
            {
                if (child is TextBox)
                {
                    Assert.Equal("", child.Text);
                }
            }
        }
    }
}
