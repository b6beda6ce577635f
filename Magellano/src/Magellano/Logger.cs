/*
 * Keeps one shared, append-mode text log in a folder under the user's Documents directory. Open
 * must run first, and until it succeeds every writing method silently does nothing. The writer
 * auto-flushes, so each entry reaches the file as soon as it is written, and Close ends the
 * session with a closing line.
 */
using System;
using System.IO;

namespace Magellano
{
    public static class Logger
    {
        private static StreamWriter log;
        private static string filePath;

        public static void Open()
        {
            // The folder is Documents, then LegalTrademarks, then FileDescription; the inner
            // Path.Combine nests the second under the first.
            string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Common.ApplicationInfo.LegalTrademarks), Common.ApplicationInfo.FileDescription);

            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                // filePath is set before the writer opens, so GetLogPath can return a path even
                // when opening the file failed.
                filePath = Path.Combine(path, Common.ApplicationInfo.FileDescription + ".log");
                // true appends, so successive runs accumulate in the same file.
                log = new StreamWriter(filePath, true);
                log.AutoFlush = true;
                log.WriteLine(Common.ApplicationInfo.FileDescription + " v" + Common.ApplicationInfo.ProductVersion + " started on " + DateTime.Now.ToString("d/M/yyy HH:mm:ss"));
            }
            catch
            {
                // Any failure leaves log null, which turns every later call into a no-op instead
                // of an exception.
                log = null;
            }
        }

        public static string GetLogPath()
        {
            // Null if Open never ran or failed before the file name was built.
            return filePath;
        }

        public static void NewLine()
        {
            if (log == null) return;
            log.Write(log.NewLine);
        }

        public static void Close()
        {
            if (log != null)
            {
                log.WriteLine("Application closed on " + DateTime.Now.ToString("d/M/yyy HH:mm:ss") + log.NewLine);
                log.Close();
            }
            // Reset so that calls after Close are ignored until Open runs again.
            log = null;
        }

        public static void Flush()
        {
            if (log == null) return;
            log.Flush();
        }

        public static void Write(string value)
        {
            if (log == null) return;
            // Line breaks become spaces so that one entry stays on one line; only
            // Environment.NewLine is matched, so a lone "\n" passes through.
            log.Write(value.Replace(Environment.NewLine, " "));
        }

        public static void WriteLine(string value)
        {
            if (log == null) return;
            log.WriteLine(value.Replace(Environment.NewLine, " "));
        }
    }
}
