using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// The RollingFile class manages the writing to a log file and will roll over the
	/// log file to another file once all the Roll parameters have been met.
	/// </summary>
	public partial class RollingFile : IDisposable
	{
		private string	_logFilePath;
		private string	_oldFilePath;
		private int		_maxFileSize;
		private int		_rollsToPreserve;
		private int	    _currentRollNum;
		private bool	_isInitializing;
		private bool	_isInitialized;
		private bool	_isDisposed;

		/// <summary>
		/// MaxValue means no time-based roll is scheduled.
		/// </summary>
		private DateTime _rollTime = System.DateTime.MaxValue;
		private TimeSpan _rollTimeSpan;
		System.Timers.Timer _rollTimer;

		private FileStream _logFileStream;
		private StreamWriter _logStreamWriter;
		///<summary>
		///Used for locking SW between threads.
		///</summary>
		object lockObj = new Object();

		///<summary>
		///provides current roll number.
		///</summary>
		public int			CurrentRollNum	{ get {return _currentRollNum;}}

		///<summary>
		///provides the full path to the oldest file in the sequence.
		///</summary>
		public string		OldFilePath		{ get {return _oldFilePath;}}

		///<summary>
		///provides the next Roll Time.
		///</summary>
		public DateTime		NextRollTime		{ get {return _rollTime;}}

		///<summary>
		///Constructor that takes file path, max size, and number of files to preserve, and initializes
		///the RollStrategy.
		///</summary>
		public RollingFile(string logFilePath, int maxFileSize, int rollsToPreserve) : this(logFilePath, maxFileSize, rollsToPreserve, System.TimeSpan.MaxValue)
		{
		}

		///<summary>
		///Writes a line to the log file
		///</summary>
		public void WriteLine(string line)
		{
			// If file is closed quietly ignore request
			if(_logFileStream == null)
				return;
			lock(lockObj)
			{
				// Check if file has may have been closed after we exited first check
				if(_logFileStream == null)
					return;
				// line.Length counts characters rather than encoded bytes and excludes the
				// newline, so a file can end slightly above _maxFileSize.
				if(_logFileStream.Length + line.Length > _maxFileSize)
				{
					// RollFile closes and renames the current file, and OpenFile then appends to a
					// fresh file at the original path. If reopening fails here, _logFileStream
					// stays null and later writes are ignored.
					RollFile();
					OpenFile();
				}

				// Logging events occurs in multiple threads so this fn must be thread safe
				if(_logStreamWriter != null)
				{
					_logStreamWriter.WriteLine(line);
					_logStreamWriter.Flush();
				}
			}
		}
		///<summary>
		///Flushes the log file
		///</summary>
		public void Flush()
		{
			if(_logFileStream == null)
				return;
			lock(lockObj)
			{
				// Check if file may be closed
				if( _logStreamWriter == null)
					return;
				_logStreamWriter.Flush();
			}
		}

		/// <summary>
		/// Closes the Logfile and disposes of resource.
		/// </summary>
		public void Close()
		{
			if(!_isDisposed)
			{
				if(_logStreamWriter != null)
				{
					lock(lockObj)
					{
						_logStreamWriter.Close();
						_logStreamWriter = null;
					}
				}
				if(_logFileStream != null)
				{
					lock(lockObj)
					{
						_logFileStream.Close();
						_logFileStream = null;
					}
				}
				_isDisposed= true;
			}
			// Reset even when already closed, so the next OpenFile does not call Close again.
			_isInitialized = false;
		}


		/// <summary>
		/// Finds out what the current roll Number is and gives the correct current old file name
		/// </summary>
		private void InitCurrentRollNum()
		{
			// Ends one slot before the next free or oldest roll. Example with three rolls: .0.old
			// and a newer .1.old exist but .2.old does not, so this leaves 1 and the next roll
			// writes .2.old. If all three exist in time order, it leaves 2 and the next roll wraps
			// to .0.old.
			_currentRollNum = -1;
			
			if (_rollsToPreserve == 1)
				return;

			DateTime latestDatetime = DateTime.MinValue;
			DateTime currentDatetime = DateTime.MinValue;
			for (int i = 0; i < _rollsToPreserve; i++)
			{
				CreateOldFileName();
				if(!File.Exists(_oldFilePath))
				{
					_currentRollNum--;
					return;
				}
				currentDatetime = File.GetLastWriteTime(_oldFilePath);
				if (currentDatetime < latestDatetime )
				{
					_currentRollNum--;
					return;
				}
				
				latestDatetime = currentDatetime;
			}
		}

		///<summary>
		///based on roll stragety, provides new path of the oldest file in the sequence.
		///the file name returned may not exist depending on the file prune settings
		///(ex.  if not preserving all old ones).
		/// </summary>
		public void CreateOldFileName()
		{
			// A single preserved roll always reuses ".old" without a number.
			if (1 == _rollsToPreserve)
			{
				_oldFilePath = _logFilePath + ".old";
				return;
			}
			// Each call advances the slot, so calling it just to read the name also moves the next
			// roll. Example with three rolls: .0, .1, .2, then back to .0.
			_currentRollNum = (_currentRollNum + 1) % (_rollsToPreserve);
			_oldFilePath = _logFilePath + "." + Convert.ToString(_currentRollNum) + ".old";
		}

		///<summary>
		///renames file. ex "trace.log" to "trace.log.25.old".
		/// </summary>
		private void RollFile()
		{
			try
			{
				if (File.Exists(_logFilePath))
				{
					CreateOldFileName();

					// The writer's own handle must be released before the file can be renamed. The
					// old target is deleted first because File.Move fails when the destination
					// exists.
					Close();

					File.Delete(_oldFilePath);
					File.Move(_logFilePath, _oldFilePath);
				}
			}
			catch (Exception ex)
			{
				ApplicationException aex = new ApplicationException(string.Format("Unable to roll file {0}. A likely reason is that this file is currently open in another instance of TDLS.", _logFilePath), ex);
				// Failures during initialization reach the caller; later ones only go to the event
				// log.
				if(_isInitializing)
				{
					throw aex;
				}
				Utility.WriteToEventLog(EventLogEntryType.Error, aex);
			}
		}
		/// <summary>
		/// Open file to log to.
		/// </summary>
		private void OpenFile()
		{
			try
			{
				// The directory is created only during initialization.
				if(_isInitializing)
				{
					FileInfo ds = new FileInfo(_logFilePath);
					if(!Directory.Exists(ds.Directory.ToString()))
						Directory.CreateDirectory(ds.Directory.ToString());
				}
				if(_isInitialized && !_isDisposed)
					Close();
				// FileShare.Read lets other processes read the log while it is being written.
				_logFileStream = new FileStream(_logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
				_logStreamWriter = new StreamWriter(_logFileStream);
				_isInitialized = true;
				_isDisposed = false;
				// Cleared only after a successful open, so an initial failure still throws.
				_isInitializing = false;
			}
			catch(Exception ex)
			{
				_logStreamWriter= null;
				ApplicationException aex = new ApplicationException(string.Format("Unable to open file {0}. A likely reason is that this file is currently open in another instance of TDLS.", _logFilePath), ex);
				if(_isInitializing)
				{
					throw aex;
				}
				Utility.WriteToEventLog(EventLogEntryType.Error, aex);
			}
		}

		/// <summary>
		/// Shutsdown the RollingFile and disposes of resources.
		/// </summary>
		public void Dispose()
		{
			if(!_isDisposed)
			{
				Close();
				this._isDisposed = true;
			}
		}

	
	}
}
