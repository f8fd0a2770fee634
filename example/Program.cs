using System;
using System.Collections;
using Minerex.Financial.Core.Logging.Common;

namespace Minerex.Financial.Core.Logging.Example
{
	/// <summary>
	/// Writes each line of standard input to a rolling log file, then adds the log file to the
	/// options history and prints the history. A console control event (Ctrl+C) closes the log
	/// file.
	/// </summary>
	class Program
	{
		static RollingFile logFile;
		// Kept referenced for as long as it is registered
		static Win32ConsoleCtrlHandler.HandlerRoutine ctrlHandler = new Win32ConsoleCtrlHandler.HandlerRoutine(OnConsoleCtrl);

		/// <summary>
		/// Closes the log file on a console control event and lets the process end.
		/// </summary>
		static bool OnConsoleCtrl(Win32ConsoleCtrlHandler.CtrlTypes ctrlType)
		{
			logFile.Close();
			return false;
		}

		static int Main(string[] args)
		{
			if(args.Length != 1)
			{
				Console.Error.WriteLine("usage: LogExample.exe LOGFILE < lines");
				return 1;
			}

			logFile = new RollingFile(args[0], 1024, 3);
			Win32ConsoleCtrlHandler.SetConsoleCtrlHandler(ctrlHandler, true);
			string line;
			while((line = Console.ReadLine()) != null)
			{
				Utility.WriteInfo(line, logFile);
			}
			logFile.Close();

			Options options = Options.GetInstance();
			options.AddToHistoryList(new ArrayList(new string[] { args[0] }));
			options.Save();
			foreach(string file in options.Select.FileHistory)
			{
				Console.WriteLine(file);
			}
			return 0;
		}
	}
}
