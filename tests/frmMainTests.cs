namespace PropScriptBitInspector.Tests
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// xUnit calls Dispose after each test, which closes that test's form.
    /// </summary>
    public class frmMainTests : IDisposable
    {
        private readonly frmMain form = new frmMain();
        private readonly string fileName = TestImage.Write();

        public frmMainTests()
        {
            string errStr = "";
            // Showing the form first creates the window handles that the listing's line indexing
            // and selection need.
            this.form.Show();
            // OpenFile returns 0 on success.
            Assert.Equal(0, this.form.OpenFile(this.fileName, ref errStr));
        }

        public void Dispose()
        {
            this.form.Dispose();
        }

        private string Text(string name)
        {
            return TestImage.Find<Control>(this.form, name).Text;
        }

        [Fact]
        public void OpenFileShowsTheHeaderAndTheListing()
        {
            Assert.Contains(this.fileName, this.form.Text);
            Assert.Equal("80000000", this.Text("textBoxClockFreq"));
            Assert.Equal("6F", this.Text("textBoxXTALMode"));
            Assert.Equal("9A", this.Text("textBoxChecksum"));
            Assert.Equal("0010", this.Text("textBoxProgramBase"));
            Assert.Equal("0038", this.Text("textBoxVariableBase"));
            Assert.Equal("0040", this.Text("textBoxStackBase"));
            Assert.Equal("0034", this.Text("textBoxInitialProgramCounter"));
            Assert.Equal("0048", this.Text("textBoxInitialStackCounter"));
            Assert.Contains("L__0 0018 06 0A BC A0 MOV L__5 L__6", this.Text("richTextBoxListing"));
            Assert.Contains("L__5 002C 00 00 00 00 NOP", this.Text("richTextBoxListing"));
        }

        [Fact]
        public void CheckBoxesSetTheOptions()
        {
            // Setting Checked raises the form's handler at once, so the listing has already been
            // rebuilt when the next line reads it.
            TestImage.Find<CheckBox>(this.form, "checkBoxRemoveLittleEndian").Checked = true;
            Assert.Contains("L__0 0018 A0 BC 0A 06 MOV", this.Text("richTextBoxListing"));
            ctlDisplayINSTR display = TestImage.Find<ctlDisplayINSTR>(this.form, "ctlDisplayINSTR");
            // Address fields start visible.
            Assert.True(display.AddrFieldVisible);
            TestImage.Find<CheckBox>(this.form, "checkBoxAddrFieldVisible").Checked = false;
            Assert.False(display.AddrFieldVisible);
        }

        [Fact]
        public void SelectingALineShowsItsLong()
        {
            RichTextBox listing = TestImage.Find<RichTextBox>(this.form, "richTextBoxListing");
            listing.Select(listing.GetFirstCharIndexFromLine(7), 0);
            Assert.Equal("ADD", this.Text("textBoxCode"));
            Assert.Equal("0011", this.Text("textBoxZCRI"));
            Assert.Equal("001C", this.Text("textBoxLineNumber"));
        }

        [Fact]
        public void CloseEmptiesTheForm()
        {
            ToolStripMenuItem file = (ToolStripMenuItem)this.form.MainMenuStrip.Items["toolStripMenuItemFile"];
            file.DropDownItems["toolStripMenuItemClose"].PerformClick();
            // Closing restores the bare caption without a file name.
            Assert.Equal("PropScriptBitInspector", this.form.Text);
            Assert.Equal("", this.Text("textBoxClockFreq"));
            Assert.Equal("", this.Text("richTextBoxListing"));
            Assert.Equal("", this.Text("textBoxCode"));
        }

        [Fact]
        public void OpeningAMissingFileLeavesTheFormEmpty()
        {
            string errStr = "";
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".binary");
            // A failed open drops the file loaded in the constructor instead of keeping it on
            // screen.
            Assert.Equal(102, this.form.OpenFile(missing, ref errStr));
            Assert.Contains(missing, errStr);
            Assert.Equal("PropScriptBitInspector", this.form.Text);
            Assert.Equal("", this.Text("textBoxInitialProgramCounter"));
            Assert.Equal("", this.Text("richTextBoxListing"));
        }
    }
}
