/*
 * Appends timestamped text entries to a per-day log file under a "log" subfolder, shared through
 * one static writer that every method checks for null. Open must run first: it picks the file,
 * writes a start line and prunes old files. Suspend and Close release the file, and Resume reopens
 * the path Open chose. While the writer is null, every write call does nothing.
 */
using System;
using System.IO;
using System.Linq;

namespace Magellano
{
	public static class Logger
	{
		/// <summary>
		/// Null means logging is off: not yet opened, suspended, closed or failed to open.
		/// </summary>
		static StreamWriter log;

		/// <summary>
		/// Kept after Suspend and Close so that Resume can reopen the same file.
		/// </summary>
		static string filePath;
		static string folderPath;

		public static void Close()
		{
			if (log != null)
			{
				log.WriteLine("Application closed on " + DateTime.Now.ToString("d/M/yyy HH:mm:ss") + log.NewLine);
				log.Close();
			}
			log = null;
		}

		public static void Flush()
		{
			if (log == null)
				return;

			log.Flush();
		}

		public static string GetLogFolder()
		{
			return folderPath;
		}

		public static string GetLogPath()
		{
			return filePath;
		}

		public static void NewLine()
		{
			if (log == null) return;

			log.Write(log.NewLine);
		}

		public static void Open(string ParentFolderPath, string ProductName, string ProductVersion)
		{
			folderPath = Path.Combine(ParentFolderPath, "log");
			try
			{
				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}

				// The month and day are zero-padded, so names sort by date. All runs on the same
				// day append to one file.
				string logFileName = String.Format("{0}{1:00}{2:00}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				filePath = Path.Combine(folderPath, logFileName + ".log");
				log = new StreamWriter(filePath, true);
				log.AutoFlush = true;
				log.WriteLine(string.Format("{0} v{1} started on {2}", ProductName, ProductVersion, DateTime.Now.ToString("d/M/yyy HH:mm:ss")));

				// Cancella i log più vecchi di 25 giorni
				try
				{
					DirectoryInfo directory = new DirectoryInfo(folderPath);
					// Age is judged by last write time, so the file just written is never removed.
					// Files whose name contains "updater" are kept.
					directory.EnumerateFiles().Where(f => !f.Name.Contains("updater") && f.LastWriteTime < DateTime.Now.AddDays(-25)).OrderByDescending(f => f.LastWriteTime).ToList().ForEach(f => f.Delete());
				}
				catch (Exception ex)
				{
					log.WriteLine("Error deleting old log files: " + ex.Message);
				}
			}
			catch (Exception)
			{
				// Failures are swallowed and logging simply stays off. filePath may already be
				// set, so Resume can still reopen it.
				log = null;
			}
		}

		public static void Resume()
		{
			// This keeps the name Open chose, even after midnight. Before any Open call it does
			// nothing.
			if (!string.IsNullOrEmpty(filePath))
			{
				log = new StreamWriter(filePath, true);
				log.AutoFlush = true;
			}
		}

		public static void Suspend()
		{
			if (log != null)
			{
				// log is set to null here, so writes made while suspended are skipped.
				log.Close();
			}
			log = null;
		}

		public static void Write(string value, bool printTime = true)
		{
			if (log == null)
				return;

			// aggiunge una timestamp
			if (printTime)
				log.Write(DateTime.Now.ToString() + " ");

			// Scrive il valore sul file
			log.Write(value.Replace(Environment.NewLine, " "));
		}

		public static void WriteLine(string value, bool printTime = true)
		{
			if (log == null)
				return;

			// aggiunge una timestamp
			if (printTime)
				log.Write(DateTime.Now.ToString() + " ");

			// Scrive il valore sul file
			log.WriteLine(value.Replace(Environment.NewLine, " "));
		}

		public static void WriteLine(bool printTime, string formatString, params object[] formatArguments)
		{
			// A null format or argument array drops the message silently.
			if (log == null || formatString == null || formatArguments == null)
				return;

			try
			{

				// aggiunge una timestamp
				if (printTime)
					log.Write(DateTime.Now.ToString() + " ");

				// Scrive il valore sul file
				log.WriteLine(String.Format(formatString.Replace(Environment.NewLine, " "), formatArguments));
			}
			catch
			{
			}
		}
	}
}
