using System;
using System.Diagnostics;
using System.Text;

namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// Utility provides utility functions to be used throughout the
	/// TDLS service.
	/// </summary>
	public sealed class Utility
	{
		#region Variables
		// Prevent any instances from being created
		private Utility() {}

		/// <summary>
		/// CreateEventSource registers this source for the TDLS log. When that is not possible,
		/// InitializeEventlog falls back to the Application source.
		/// </summary>
		internal const string EventSource = "Minerex Distributed Logging Service";
		internal const string LogName = "TDLS";
		internal const string ApplicationEventSource = "Application";

		// Constants
		internal const string	ErrorType = "Error";
		internal const string	WarningType = "Warning";
		internal const string	InfoType = "Information";

		// Event Log state
		private static bool _eventLogInitialized = false;

		// Event Log object
		private static EventLog		_eventLog = null;

		#endregion

		/// <summary>
		/// This is a utility function that dumps a block of data in hex format the
		/// way a hex editor would.
		/// </summary>
		/// <param name="bytes">Block of data</param>
		/// <param name="numToDump">Bytes to Dump</param>
		/// <param name="preceed">String to preceed all lines</param>
		/// <returns>Hex format string</returns>
		public static string FormatHexToString(byte[] bytes, int numToDump, string preceed)
		{
			StringBuilder sbAscii = new StringBuilder();
			StringBuilder sbStrData = new StringBuilder();
			// preceed is written once, before the first line only.
			if (preceed != null)
				sbStrData.Append(preceed);

			int j = 1;
		
			int i=0;
			// Each line starts with a 4-digit hex offset, followed by 16 bytes as "XX " and then
			// the ASCII column.
			sbStrData.Append("  ").Append(i.ToString("X4")).Append("  ");
			// numToDump must not exceed bytes.Length.
			while  ( i < numToDump )
			{

				sbStrData.Append(bytes[i].ToString("X2"));
				sbStrData.Append(" ");
				// Only letters and digits in this range appear in the ASCII column; every other
				// byte shows as a dot.
				if ((bytes[i]>33) && (bytes[i]<125))
				{
					char c = Convert.ToChar(bytes[i]);

					if (Char.IsLetterOrDigit(c))
					{
						sbAscii.Append(c);
					}
					else
						sbAscii.Append(".");
				}
				else
					sbAscii.Append(".");

				// j is the 1-based position of the byte within the current line.
				if (j == 16)
				{   
					j=0;
					sbStrData.Append("  ");
					sbStrData.Append(sbAscii.ToString()).Append(Environment.NewLine);
					int k = i + 1;
					sbStrData.Append("  ").Append(k.ToString("X4")).Append("  ");
					sbAscii.Length = 0;
				}
				i++;
				j++;
			}
			// Pads the last line so its ASCII column lines up: 3 characters per missing byte plus
			// the 2-space gap. Example: 20 bytes leave 4 on the last line, so j ends at 5,
			// remainder is 12, and 38 spaces are added. A length that is a multiple of 16 adds a
			// final line holding only the offset.
			int remainder=16-(j-1);
			sbStrData.Append(new string(' ', remainder*2+remainder+2));
			sbStrData.Append(sbAscii.ToString()).Append(Environment.NewLine);
			return sbStrData.ToString();
		}

		/// <summary>
		/// This is a utility function that dumps a block of data in hex format the
		/// way a hex editor would.
		/// </summary>
		/// <param name="bytes">Block of data</param>
		/// <param name="preceed">String to preceed all lines</param>
		/// <returns>Hex format string</returns>
		public static string FormatHexToString(byte[] bytes, string preceed)
		{
			// bytes must not be null.
			return FormatHexToString(bytes, bytes.Length, preceed);
		}

		/// <summary>
		/// This will print the name of the enum type followed by the name of the value.
		/// This name could be spread across assemblies of types.  
		/// </summary>
		/// <param name="value">Enum value</param>
		/// <returns>String representation of the Enum value</returns>
		public static string ConvertToString(System.Enum value)
		{
			// A value with no defined name, such as a combined flag or a cast number, falls back
			// to ToString. Otherwise the result looks like "Color.Red".
			if(value == null)
				return string.Empty;
			Type enumType = value.GetType();
			string name = Enum.GetName(enumType, value);
			return name == null ? value.ToString() : enumType.Name + "." + name;
		}

		/// <summary>
		/// Write Error to log(file might not be open)
		/// </summary>
		/// <param name="ex">exception</param>
		/// <param name="errorFile">file to log to (if null sent to eventlog)</param>
		public static void WriteError(Exception ex, RollingFile errorFile)
		{
			WriteError(ex.ToString(), errorFile);
		}
		/// <summary>
		/// Write Error to log(file might not be open)
		/// </summary>
		/// <param name="ex">exception</param>
		/// <param name="extraInfo">extra info to output (maybe a source file)</param>
		/// <param name="errorFile">file to log to (if null sent to eventlog)</param>
		public static void WriteError(Exception ex, string extraInfo, RollingFile errorFile)
		{
			WriteError(ex.ToString() + Environment.NewLine + extraInfo, errorFile);
		}

		/// <summary>
		/// Write Error to log(file might not be open)
		/// </summary>
		/// <param name="err">Error message</param>
		/// <param name="errorFile">file to log to (if null sent to eventlog)</param>
		public static void WriteError(string err, RollingFile errorFile)
		{
			try
			{
				// A null file sends the message to the event log instead. Exceptions are swallowed
				// so that logging never fails its caller.
				if(errorFile != null)
				{
					errorFile.WriteLine("Error::" + err);
				}
				else
				{
					Utility.WriteToEventLog(EventLogEntryType.Error, err);
				}
			}
			catch {} // Don't do anything here
		}
		/// <summary>
		/// Write Warning to log(file might not be open)
		/// </summary>
		/// <param name="warning">Warning message</param>
		/// <param name="warnFile">file to log to (if null sent to eventlog)</param>
		public static void WriteWarning(string warning, RollingFile warnFile)
		{
			try
			{
				if(warnFile != null)
				{
					warnFile.WriteLine("Warning::" + warning);
				}
				else
				{
					Utility.WriteToEventLog(EventLogEntryType.Warning, warning);
				}
			}
			catch {} // Don't do anything here
		}
		/// <summary>
		/// Write WriteInfo to log(file might not be open)
		/// </summary>
		/// <param name="info">Info message</param>
		/// <param name="infoFile">file to log to (if null sent to eventlog)</param>
		public static void WriteInfo(string info, RollingFile infoFile)
		{
			try
			{
				if(infoFile != null)
				{
					infoFile.WriteLine("Information::" + info);
				}
				else
				{
					Utility.WriteToEventLog(EventLogEntryType.Information, info);
				}
			}
			catch {} // Don't do anything here
		}

		
		/// <summary>
		/// Write message to the event log
		/// </summary>
		/// <param name="entryType">Type of Event</param>
		/// <param name="ex">Exception</param>
		public static void WriteToEventLog(EventLogEntryType entryType, Exception ex)
		{
			WriteToEventLog(entryType, ex.ToString());
		}
		
		/// <summary>
		/// Write message to the event log
		/// </summary>
		/// <param name="entryType">Type of Event</param>
		/// <param name="err">Error Type</param>
		public static void WriteToEventLog(EventLogEntryType entryType, string err)
		{
			try
			{
				// Initialization runs once. It stays marked done even when no log could be opened,
				// so messages are then dropped until Dispose resets it.
				if(!_eventLogInitialized)
					InitializeEventlog();

				string toLog = Environment.NewLine + "TDLS: " + err;

				if(_eventLog != null)
					_eventLog.WriteEntry(toLog, entryType);
			}
			catch {} // Don't do anything here
		}

		/// <summary>
		/// Clean up of static resource (currently type eventlog (in WriteToEventLog())created in static
		/// constructor and destructor not supported in C#.
		/// </summary>
		public static void Dispose()
		{
			if(_eventLog != null)
				_eventLog.Dispose();
			// Resetting the flag lets the next write create a new event log.
			_eventLogInitialized = false;
			_eventLog = null;
		}

		private static void InitializeEventlog()
		{
			try
			{
				// SourceExists and CreateEventSource can throw without administrative rights. The
				// catch leaves _eventLog null so that the fallback is tried.
				if (!EventLog.SourceExists(Utility.EventSource)) 
				{
					EventLog.CreateEventSource(Utility.EventSource, Utility.LogName);
				}
				_eventLog = new EventLog();
				_eventLog.Source = Utility.EventSource;
				_eventLog.Log  = Utility.LogName;
			}
			catch
			{
				_eventLog = null;
			}
			if(_eventLog == null)
			{
				try
				{
					_eventLog = new EventLog();
					// The fallback writes under the Application source, and Log is left unset.
					_eventLog.Source = Utility.ApplicationEventSource;
				}
				catch
				{
					_eventLog = null;
				}
			}
			_eventLogInitialized = true;
		}
	}

}
