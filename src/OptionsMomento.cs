/*
 * Serializable holder of every option value that Options writes and reads with the SOAP formatter.
 * The field initializers are the defaults for a newly constructed instance. All collections are
 * untyped: GridDesign and FormDesign hold layout entries, and FileHistory is a queue of file
 * names, oldest first.
 */
using System;
using System.Collections;

namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// Serializable holder of the user options.
	/// </summary>
	[Serializable()]
	public class OptionsMomento
	{
		private bool keepLogList = true;
		/// <summary>
		/// No range check here; the Options setter clamps the value to 1..9.
		/// </summary>
		private int logListMaximum = 4;
		private bool useGMT = true;
		private bool useTempDB = true;
		private bool autoRunQuery = false;
		/// <summary>
		/// Starts empty; Options compares it with its version marker when loading.
		/// </summary>
		private String	configVersion = "";
		private String	dbFileName = "";
		/// <summary>
		/// The capacity of 4 is only an initial size; Options enforces the real limit through
		/// LogListMaximum.
		/// </summary>
		private	Queue fileHistory = new Queue(4);
		private ArrayList gridDesign = new ArrayList();
		private ArrayList formDesign = new ArrayList();
		private ArrayList messageProperties = new ArrayList();
		private ArrayList processProperties = new ArrayList();

		public string ConfigVersion 
		{
			get { return configVersion; }
			set { configVersion = value;  }
		}

		public String DBFileName 
		{
			get { return dbFileName; }
			set { dbFileName = value;  }
		}

		public bool AutoRunQuery 
		{
			get { return autoRunQuery; }
			set { autoRunQuery = value; }
		}

		public bool UseGMT 
		{
			get { return useGMT; }
			set 
			{ 
				useGMT = value; 
			}
		}

		public bool UseTempDB
		{
			get { return useTempDB; }
			set { useTempDB = value; }
		}
		
		public bool KeepLogList 
		{
			get { return keepLogList; }
			set { keepLogList = value; }
		}

		public int LogListMaximum 
		{
			get { return logListMaximum; }
			set { logListMaximum = value; }
		}

		public Queue FileHistory 
		{
			get { return fileHistory; }
			set { fileHistory = value; }
		}

		public ArrayList GridDesign
		{
			get { return gridDesign; }
			set { gridDesign = value; }
		}

		public ArrayList FormDesign
		{
			get { return formDesign; }
			set { formDesign = value; }
		}

		public ArrayList MessageProperties 
		{
			get { return messageProperties; }
			set { messageProperties = value; }
		}

		public ArrayList ProcessProperties 
		{
			get { return processProperties; }
			set { processProperties = value; }
		}
	}
}
