[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PropScriptBitInspector.Tests
{
    using System.IO;
    using System.Windows.Forms;

    internal static class TestImage
    {
        // 16-byte header (80 MHz, mode 6F, PBASE 0010, VBASE 0038, DBASE 0040, PCURR 0034, DCURR 0048),
        // 8 bytes of object header, then DAT at 0x18: MOV 5,6 / ADD 5,#1 / JMP 0 / 0 / 0 / 0 (cog 5) / 1 (cog 6),
        // Spin code at PCURR, zeros up to 0x200.
        private static readonly byte[] start = new byte[]
        {
            0x00, 0xB4, 0xC4, 0x04, 0x6F, 0x9A, 0x10, 0x00, 0x38, 0x00, 0x40, 0x00, 0x34, 0x00, 0x48, 0x00,
            0x28, 0x00, 0x02, 0x01, 0x24, 0x00, 0x00, 0x00,
            0x06, 0x0A, 0xBC, 0xA0, 0x01, 0x0A, 0xFC, 0x80, 0x00, 0x00, 0x7C, 0x5C,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00,
            0x32, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Each call makes a new temporary file.
        /// </summary>
        public static string Write()
        {
            // A new array is zero-filled, so every byte after the header and code is 0.
            byte[] image = new byte[0x200];
            start.CopyTo(image, 0);
            // GetTempFileName creates an empty file, which the write then overwrites.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            return path;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // The search covers nested controls and takes the first match. If nothing matches,
            // indexing throws.
            return (T)root.Controls.Find(name, true)[0];
        }
    }
}
