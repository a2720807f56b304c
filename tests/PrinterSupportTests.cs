using System;
using System.IO;
using Xunit;

namespace i4ClientCore.Tests
{
    public class PrinterSupportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public PrinterSupportTests()
        {
            Directory.CreateDirectory(folder);
            string printersFile = Path.Combine(folder, "printers.txt");
            File.WriteAllLines(printersFile, new[] { "Office Laser", "*Label Printer" });
            Environment.SetEnvironmentVariable("PRINTERS_FILE", printersFile);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void GetDefaultPrinterReturnsMarkedPrinter()
        {
            Assert.Equal("Label Printer", PrinterSupport.GetDefaultPrinter());
        }

        [Fact]
        public void SetDefaultPrinterMovesMarkAndRejectsUnknownPrinter()
        {
            // Setting the default rewrites the file with the '*' on Office Laser. A name not in
            // the file throws, and the message quotes that name.
            PrinterSupport.SetDefaultPrinter("Office Laser");
            Assert.Equal("Office Laser", PrinterSupport.GetDefaultPrinter());

            Exception ex = Assert.Throws<Exception>(() => PrinterSupport.SetDefaultPrinter("Nowhere"));
            Assert.Contains("\"Nowhere\"", ex.Message);
        }

        [Fact]
        public void SavedSettingIsRestoredThenDeleted()
        {
            string psf = Path.Combine(folder, "A.psf");
            PrinterSupport.SavePrinterSetting("A", folder);
            // Saving is polled, so the .psf file may appear only after SavePrinterSetting returns;
            // it must hold the default printer's name followed by a single newline.
            Assert.True(ServerTests.WaitFor(() => File.Exists(psf) && File.ReadAllText(psf) == "Label Printer\n"));

            // Restoring reads the saved name back and makes it the default. Deleting then removes
            // the .psf file.
            PrinterSupport.RestorePrinterSettings("A", folder);
            PrinterSupport.DeletePrinterSetting("A", folder);
            Assert.False(File.Exists(psf));
        }

        [Fact]
        public void RestoreOfUnsavedSettingThrowsFileNotFound()
        {
            // No A.psf-style file exists for this name, so the restore fails with a plain
            // Exception.
            Exception ex = Assert.Throws<Exception>(() => PrinterSupport.RestorePrinterSettings("Never", folder));
            Assert.Contains("File not found.", ex.Message);
        }
    }
}
