using System;
using System.IO;

namespace CalroVio.Shared
{
	/// <summary>
	/// The application log and the packet log, written to CalroVio.log and CalroVioPackets.log
	/// beside the executable from Start to End. Outside that span messages are dropped.
	/// </summary>
	public static class Logging
	{
		#region fields
		public const string LogFileName = "CalroVio.log";
		public const string PacketLogFileName = "CalroVioPackets.log";
		private static readonly object sync = new object();
		private static StreamWriter log;
		private static StreamWriter packetLog;
		#endregion

		#region start and end
		public static void Start()
		{
			lock (sync)
			{
				End();
				log = Open(LogFileName);
				packetLog = Open(PacketLogFileName);
			}
			LogMessage("Logging started");
		}

		public static void End()
		{
			lock (sync)
			{
				if (log != null)
				{
					log.Dispose();
					log = null;
				}
				if (packetLog != null)
				{
					packetLog.Dispose();
					packetLog = null;
				}
			}
		}

		private static StreamWriter Open(string fileName)
		{
			return new StreamWriter(Path.Combine(AppContext.BaseDirectory, fileName), true) { AutoFlush = true };
		}
		#endregion

		#region writing
		/// <summary>
		/// Writes the text as it is.
		/// </summary>
		public static void Log(string text)
		{
			Write(log, text);
		}

		/// <summary>
		/// Writes the message on a line of its own, after the time.
		/// </summary>
		public static void LogMessage(string message)
		{
			Write(log, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}{2}", DateTime.Now, message, Environment.NewLine));
		}

		public static void LogError(string message)
		{
			LogMessage("ERROR\t" + message);
		}

		/// <summary>
		/// Notes a request put off until the pending reply has come.
		/// </summary>
		public static void Postpone()
		{
			LogMessage("Postponed until the pending reply has come.");
		}

		public static void WritePacketLog(string text)
		{
			Write(packetLog, text);
		}

		private static void Write(StreamWriter writer, string text)
		{
			lock (sync)
			{
				if (writer != null)
				{
					writer.Write(text);
				}
			}
		}
		#endregion
	}
}
