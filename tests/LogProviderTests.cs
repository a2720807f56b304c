/*
 * Checks LogProvider against a temporary file that Dispose deletes. The tests cover records read
 * back in order, a log built without the true argument writing nothing, and a full log emptied
 * before the next record. They also check that a log whose folder does not exist lets every call
 * return without throwing. With a third constructor argument of 1, a file of 1024 bytes already
 * counts as full.
 */
using System;
using System.IO;
using Xunit;

namespace i4ClientCore.Tests
{
    public class LogProviderTests : IDisposable
    {
        private readonly string fileName = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(fileName);
        }

        [Fact]
        public void PushedRecordsAreReadBack()
        {
            LogProvider log = new LogProvider(fileName, true);
            log.Flush();
            log.Push("first");
            log.PushWithoutDateTime("second");
            log.PushBlank();

            string[] lines = log.GetAllStrings();
            Assert.Equal(3, lines.Length);
            // Push puts a date and time before ': ' and the text, so only the end of the line is
            // fixed.
            Assert.EndsWith(": first", lines[0]);
            Assert.Equal("second", lines[1]);
            Assert.Equal(string.Empty, lines[2]);
        }

        [Fact]
        public void DisabledLogWritesNothing()
        {
            // GetTempFileName has already created the file, so it is deleted first; otherwise
            // File.Exists could not show whether the disabled log wrote anything.
            File.Delete(fileName);
            new LogProvider(fileName).Push("ignored");
            Assert.False(File.Exists(fileName));
        }

        [Fact]
        public void FullLogIsEmptiedBeforeNextRecord()
        {
            LogProvider log = new LogProvider(fileName, true, 1);
            File.WriteAllText(fileName, new string('x', 1024));
            log.PushWithoutDateTime("fresh");
            Assert.Equal(new[] { "fresh" }, log.GetAllStrings());
        }

        [Fact]
        public void LogInMissingFolderIsSkippedWithoutFailing()
        {
            // The random folder is never created, so every write, flush and delete meets a missing
            // directory, and GetAllStrings then gives null.
            string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "log.txt");
            LogProvider log = new LogProvider(missing, true);
            log.Push("first");
            log.PushWithoutDateTime("second");
            log.PushBlank();
            log.Flush();
            log.DeleteFile();
            Assert.Null(log.GetAllStrings());
        }
    }
}
