using System;
using System.Timers;

namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// Construction of a RollingFile and rolling it by time.
	/// </summary>
	public partial class RollingFile
	{
		///<summary>
		///Constructor that takes file path, max size, number of files to preserve and the time
		///after which the file rolls (TimeSpan.MaxValue never rolls by time). A log file left by
		///an earlier run is rolled into the next old file, then a new log file is opened.
		///</summary>
		public RollingFile(string logFilePath, int maxFileSize, int rollsToPreserve, TimeSpan rollTimeSpan)
		{
			_logFilePath = logFilePath;
			_maxFileSize = maxFileSize;
			_rollsToPreserve = rollsToPreserve;
			_rollTimeSpan = rollTimeSpan;

			// Failures to roll or open throw while initializing
			_isInitializing = true;
			InitCurrentRollNum();
			RollFile();
			OpenFile();

			if(_rollTimeSpan != TimeSpan.MaxValue)
			{
				_rollTime = DateTime.Now + _rollTimeSpan;
				_rollTimer = new Timer(_rollTimeSpan.TotalMilliseconds);
				_rollTimer.Elapsed += new ElapsedEventHandler(OnRollTime);
				_rollTimer.Start();
			}
		}

		///<summary>
		///Rolls the file when the roll time comes, unless the file was closed.
		///</summary>
		private void OnRollTime(object sender, ElapsedEventArgs e)
		{
			lock(lockObj)
			{
				if(_logFileStream == null)
				{
					_rollTimer.Stop();
					return;
				}
				RollFile();
				OpenFile();
				_rollTime += _rollTimeSpan;
			}
		}
	}
}
