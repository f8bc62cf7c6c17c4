using System;
using System.IO;
using System.Text;

namespace BravaVan.Sage50c.Forms
{
    /// <summary>Log partilhado do hook e do Sage: ProgramData\JaldaZo\BravaVan\BravaVan.log</summary>
    internal static class PrintHookLogger
    {
        /// <summary>
        /// A single lock orders writes from threads within this process; other processes rely on
        /// the file sharing mode instead.
        /// </summary>
        private static readonly object Sync = new object();
        private static readonly string LogPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "JaldaZo",
            "BravaVan",
            "BravaVan.log");

        public static void Info(string message)
        {
            try
            {
                string dir = Path.GetDirectoryName(LogPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Each line is prefixed with local time to the millisecond, for example
                // "2024-01-05 09:03:07.042 message".
                string line = string.Format(
                    "{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}",
                    DateTime.Now,
                    message,
                    Environment.NewLine);
                lock (Sync)
                {
                    // ReadWrite sharing lets other writers and readers keep the file open; the
                    // file is reopened per line so no handle stays held.
                    using (var stream = new FileStream(
                        LogPath,
                        FileMode.Append,
                        FileAccess.Write,
                        FileShare.ReadWrite))
                    using (var writer = new StreamWriter(stream, Encoding.UTF8))
                    {
                        writer.Write(line);
                        writer.Flush();
                        // Flushing to disk makes each line survive a host crash at the cost of
                        // write speed.
                        stream.Flush(true);
                    }
                }
            }
            catch
            {
                // não partir o Sage por causa de log
            }
        }
    }
}
