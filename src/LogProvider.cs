/*
 * Appends text lines to one log file whose size is capped. When the file reaches the cap, it is
 * emptied instead of rotated. Each write does nothing unless logging is enabled, and every file
 * error is swallowed, so logging never throws to the caller. The read methods return an empty
 * string or null when reading fails.
 */
using System;
using System.IO;
using System.Text;

namespace i4ClientCore
{
    public class LogProvider
    {
        private string fileName;
        private bool isLoggingEnabled;
        /// <summary>
        /// Gives the cap in kilobytes, so the default of 100 allows 102,400 bytes before the next
        /// Push empties the file.
        /// </summary>
        private int maxSize = 100;
        /// <summary>
        /// Defaults to UTF-16. Reads use the same setting, so changing it after the file has been
        /// written can garble text that is already there.
        /// </summary>
        private Encoding encoding = Encoding.Unicode;
        protected FileStream logFile;

        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }

        public bool LoggingEnabled
        {
            get
            {
                return this.isLoggingEnabled;
            }
            set
            {
                this.isLoggingEnabled = value;
            }
        }

        public Encoding LogEncoding
        {
            get
            {
                return this.encoding;
            }
            set
            {
                this.encoding = value;
            }
        }

        public int MaxSize
        {
            get
            {
                return this.maxSize;
            }
            set
            {
                this.maxSize = value;
            }
        }

        public LogProvider(string fileName)
        {
            this.fileName = fileName;
            this.isLoggingEnabled = false;
        }

        public LogProvider(string fileName, bool isLoggingEnabled)
        {
            this.fileName = fileName;
            this.isLoggingEnabled = isLoggingEnabled;
        }

        public LogProvider(string fileName, bool isLoggingEnabled, int maxSize)
        {
            this.fileName = fileName;
            this.isLoggingEnabled = isLoggingEnabled;
            this.maxSize = maxSize;
        }

        public void DeleteFile()
        {
            try
            {
                File.Delete(this.fileName);
            }
            catch (Exception)
            {
                // The file is left as it is: trying again at once would fail the same way.
            }
        }

        /// <summary>
        /// Despite its name, this replaces the file with empty content; it creates the file if the
        /// file is missing.
        /// </summary>
        public void Flush()
        {
            try
            {
                File.WriteAllText(this.fileName, string.Empty, this.encoding);
            }
            catch (Exception)
            {
                // The file is left as it is: trying again at once would fail the same way.
            }
        }

        public void Push(string _record)
        {
            try
            {
                if (!this.isLoggingEnabled)
                    return;
                FileInfo fileInfo = new FileInfo(this.fileName);
                // The Exists check comes first because reading Length on a missing file throws.
                // For example, with maxSize 100, a 102,400-byte file is emptied before this record
                // is written.
                if (File.Exists(this.fileName) && fileInfo.Length >= this.maxSize * 1024)
                    this.Flush();
                // The timestamp uses the current culture's date format, and each record ends with
                // a bare "\n".
                File.AppendAllText(this.fileName, DateTime.Now + ": " + _record + "\n", this.encoding);
            }
            catch (Exception)
            {
                // The record is dropped: trying again at once would fail the same way.
            }
        }

        public void PushWithoutDateTime(string _record)
        {
            try
            {
                if (!this.isLoggingEnabled)
                    return;
                FileInfo fileInfo = new FileInfo(this.fileName);
                if (File.Exists(this.fileName) && fileInfo.Length >= this.maxSize * 1024)
                    this.Flush();
                File.AppendAllText(this.fileName, _record + "\n", this.encoding);
            }
            catch (Exception)
            {
                // The record is dropped: trying again at once would fail the same way.
            }
        }

        /// <summary>
        /// This skips the size check, so blank lines can push the file past the cap until the next
        /// Push.
        /// </summary>
        public void PushBlank()
        {
            try
            {
                if (!this.isLoggingEnabled)
                    return;
                File.AppendAllText(this.fileName, "\n", this.encoding);
            }
            catch (Exception)
            {
                // The line is dropped: trying again at once would fail the same way.
            }
        }

        public string GetAsSingleString()
        {
            try
            {
                return File.ReadAllText(this.fileName, this.encoding);
            }
            catch (Exception)
            {
                // On failure this returns an empty string, which cannot be told apart from an
                // empty log.
                return string.Empty;
            }
        }

        public string[] GetAllStrings()
        {
            try
            {
                return File.ReadAllLines(this.fileName, this.encoding);
            }
            catch (Exception)
            {
                // On failure this returns null instead of an empty array, so callers must check
                // for null.
                return null;
            }
        }
    }
}
