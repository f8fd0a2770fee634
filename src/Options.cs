/*
 * Keeps one process-wide set of viewer settings in an OptionsMomento and persists it as a SOAP
 * file in the user's temp folder. The static instance is built eagerly. Its constructor writes
 * defaults when the file is missing and then loads. Load replaces the file with defaults when
 * reading fails or the stored version marker differs. Most property setters write straight into
 * the momento and raise DirtyChanged when the dirty state flips, but nothing is written to disk
 * until Save is called. Grid column and form layouts are flat lists keyed by form and grid name,
 * which the lookup methods filter.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using static Minerex.Financial.Core.Logging.Common.Catagories;
using Minerex.Financial.TraLogViewer.Entities;

namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// Singleton that loads, saves and exposes the user options.
	/// </summary>
	public class Options
	{
		/// <summary>
		/// Stored in the momento's ConfigVersion by CreateDefault; Load discards any saved file
		/// whose marker differs, so changing this value resets every user's saved options on their
		/// next load.
		/// </summary>
		private const string VERSION = "{1EEEF125-FEC6-4ece-9ADF-DBDACB503096}";
		/// <summary>
		/// Created by the static initializer, so the file work in the constructor runs before any
		/// caller can subscribe to DirtyChanged.
		/// </summary>
		private	static	Options _options = new Options();

		/// <summary>Fired when an options changed.</summary>
		public event DirtyChangedHandler DirtyChanged;
		public delegate void DirtyChangedHandler(object sender, OptionsChangedEventArgs e);

		/// <summary>
		/// Public and replaced wholesale by Load and by the Select setter, so a reference to the
		/// old momento held elsewhere goes stale after either.
		/// </summary>
		public OptionsMomento _optionsMomento = new OptionsMomento();
		private string customizedOptionsPath;
		/// <summary>
		/// _isLoading makes the Dirty setter ignore changes, so the property setters called by
		/// CreateDefault during Load raise no events.
		/// </summary>
		private bool _isDirty = false, _isLoading = false;

		/// <summary>Class to hold the options changed event data.</summary>
		public class OptionsChangedEventArgs : EventArgs
		{
			/// <summary>The dirty state of the options.</summary>
			public readonly bool IsDirty;

			/// <summary>Constructor.</summary>
			/// <param name="dirty">Options dirty state.</param>
			public OptionsChangedEventArgs(bool dirty)
			{
				this.IsDirty = dirty;
			}
		}

		/// <summary>
		/// Order matters: when the file is missing, defaults are built and saved first, so the
		/// following Load always reads from a file on disk.
		/// </summary>
		private Options()
		{
			// GetTempPath returns a path ending in a separator, so plain concatenation yields a
			// file directly inside the temp folder.
			customizedOptionsPath = Path.GetTempPath()+"CustomizedOptions.config";
			if(!File.Exists(customizedOptionsPath))
			{
				CreateDefault();
				Save();
			}
			Load();
		}

		public static Options GetInstance()
		{
			return _options;
		}

		/// <summary>
		/// Write-only; the event fires only on a real change outside loading, so two UseGMT sets in
		/// a row raise one DirtyChanged(true).
		/// </summary>
		private bool Dirty
		{
			set 
			{
				if (value != this._isDirty && !_isLoading)
				{
					this._isDirty = value;
	
					// If anyone is 'listening', notify.
					if (DirtyChanged != null)
					{
						DirtyChanged(this, new OptionsChangedEventArgs(value));
					}
				}
			}
		}

		#region Serialization
		/// <summary>
		/// Load the options from the customizedOptionsPath settings file, 
		/// or else create a default set.
		/// </summary>
		public void Load()
		{
			// Any failure in the try block, including a missing file, corrupt content or a failed
			// cast, ends in the catch, which deletes the file and writes fresh defaults.
			FileStream fs = null;
			try 
			{
				_isLoading = true;
				// FileMode.Open throws when the file is absent, which sends control to the catch.
				fs = new FileStream(customizedOptionsPath, FileMode.Open);
				SoapFormatter formatter = new SoapFormatter();
				_optionsMomento = (OptionsMomento)formatter.Deserialize(fs);
				if(_optionsMomento.ConfigVersion != VERSION)
				{
					// The stream opened above holds the file, so it is closed before the delete;
					// the extra Close in finally is harmless on a closed stream.
					if(fs != null) fs.Close();
					FileInfo fi = new FileInfo(customizedOptionsPath);
					if(fi.Exists)
						fi.Delete();
					CreateDefault();
					Save();
				}
			} 
			catch (Exception e) 
			{
				Console.WriteLine("{0} Exception caught.", e);
				if(fs != null) fs.Close();
				FileInfo fi = new FileInfo(customizedOptionsPath);
				if(fi.Exists)
					fi.Delete();
				CreateDefault();
				Save();
			}
			finally
			{
				if(fs != null) fs.Close();
				_isLoading = false;
				// Runs after _isLoading is cleared so it takes effect; it raises
				// DirtyChanged(false) only if the options were dirty before Load.
				Dirty = false;
			}
		}
	
		/// <summary>
		/// Save the options to the customizedOptionsPath settings file.
		/// </summary>
		public void Save()
		{
			try 
			{
				// FileMode.Create truncates any existing file, so the whole momento is rewritten
				// each time.
				FileStream fs = new FileStream(customizedOptionsPath, FileMode.Create);
				SoapFormatter formatter = new SoapFormatter();
				formatter.Serialize(fs, _optionsMomento);
				fs.Close();
				// Reached only after serialization succeeds; on an exception the message goes to
				// the console and the dirty state is left as it was.
				Dirty = false;
			} 
			catch (Exception e) 
			{
				Console.WriteLine("{0} Exception caught.", e);
			}
		}

		#endregion

		/// <summary>
		/// Resets only the values set here, and their setters mark the options dirty. UseTempDB,
		/// AutoRunQuery, DBFileName and the file history keep whatever the current momento holds,
		/// such as the old values after a version mismatch.
		/// </summary>
		private void CreateDefault() 
		{
			UseGMT = true;
			// Goes through the clamping setter, which also trims a longer file history to the
			// newest four entries.
			LogListMaximum = 4;
			KeepLogList = true;
			Version = VERSION;

			// Both lists are cleared first because the Add methods only append, so a second call
			// would otherwise duplicate every entry.
			ClearAllGridDesigns();
			ClearAllFormDesigns();

			// Summary
			this.AddFormDesign("TDLS Message Report", new Point(0, 0), new Size(1000, 650), false, FormWindowState.Normal, 33, 33);
			// The arguments give the form and grid name, the column entity, a 1-based position and
			// a width. The form name must match GetFormDesign's exact, case-sensitive comparison
			// for auto-fit to find this form.
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("Categ"), 1, 95);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("StartTime"), 2, 125);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("EventCode"), 3, 165);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("TransactionID"), 4, 80);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("ApplicationName"), 5, 115);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("EndTime"), 6, 80);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("MessageID"), 7, 0);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("LinkedMessage"), 8, 0);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("ProcessID"), 9, 0);
			this.AddColumnToGrid("TDLS Message Report", "dgMessagesFound", CreateDefault("Category"), 10, 0);

			// Properties
			this.AddColumnToGrid("TDLS Message Report", "dgMessageProperties", CreateDefault("Keyword"), 1, 200);
			this.AddColumnToGrid("TDLS Message Report", "dgMessageProperties", CreateDefault("Value"), 2, 200);

			// Details

			this.AddFormDesign("TDLS Message Details", new Point(0, 0), new Size(1000, 650), false, FormWindowState.Normal, 33, 33);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("Categ"), 1, 95);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("StartTime"), 2, 125);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("EventCode"), 3, 165);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("TransactionID"), 4, 80);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("ApplicationName"), 5, 115);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("EndTime"), 6, 80);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("MessageID"), 7, 0);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("LinkedMessage"), 8, 0);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("ProcessID"), 9, 0);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageDetails", CreateDefault("Category"), 10, 0);

			// Related
			this.AddColumnToGrid("TDLS Message Details", "dgProcessDetails", CreateDefault("Name"), 1, 200);
			this.AddColumnToGrid("TDLS Message Details", "dgProcessDetails", CreateDefault("Value"), 2, 200);

			// Properties
			this.AddColumnToGrid("TDLS Message Details", "dgMessageProperties", CreateDefault("Keyword"), 1, 200);
			this.AddColumnToGrid("TDLS Message Details", "dgMessageProperties", CreateDefault("Value"), 2, 200);

			// Transaction
			this.AddFormDesign("TDLS Transaction Report", new Point(0, 0), new Size(1000, 650), false, FormWindowState.Normal, 33, 33);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("Categ"), 1, 95);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("StartTime"), 2, 125);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("EventCode"), 3, 165);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("TransactionID"), 4, 80);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("ApplicationName"), 5, 115);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("EndTime"), 6, 80);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("MessageID"), 7, 0);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("LinkedMessage"), 8, 0);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("ProcessID"), 9, 0);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionMessages", CreateDefault("Category"), 10, 0);

			// Messages
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionProperties", CreateDefault("MessageID"), 1, 200);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionProperties", CreateDefault("Keyword"), 2, 200);
			this.AddColumnToGrid("TDLS Transaction Report", "dgTransactionProperties", CreateDefault("Value"), 3, 200);

			// Related
			this.AddColumnToGrid("TDLS Transaction Report", "dgProcessProperties", CreateDefault("Name"), 1, 200);
			this.AddColumnToGrid("TDLS Transaction Report", "dgProcessProperties", CreateDefault("Value"), 2, 200);


			// Query Builder
			this.AddFormDesign("TDLS Query Builder", new Point(0, 0), new Size(1000, 800), true, FormWindowState.Normal, 33, 33);

			// Filter Controller
			this.AddFormDesign("TDLS Filter Controller", new Point(0, 0), 
				new Size(1000, 800), true, FormWindowState.Normal, 
				33, 
				33);

			// Options
			this.AddFormDesign("TDLS Options", new Point(0, 0), 
				new Size(1000, 800), true, FormWindowState.Normal, 33,
				33);
			
		}

		private ColumnSelectionEntity CreateDefault(string ColumnName)
		{
			// The entity uses the column name, the same name with " Default" appended, and the
			// String selection type.
			return new ColumnSelectionEntity(ColumnName, ColumnName + " Default", ColumnSelectionEntity.ColumnSelectionType.String);
		}


		
		/// <summary>
		/// The setter swaps the whole momento without touching the dirty state.
		/// </summary>
		public OptionsMomento Select 
		{
			get { return _optionsMomento; }
			set { _optionsMomento = value; }
		}

		public bool UseGMT 
		{
			get { return this.Select.UseGMT; }
			set 
			{ 
				this.Select.UseGMT = value; 
				// Marks the options dirty without saving; a caller must call Save to persist the
				// change.
				Dirty = true;
			}
		}


		public bool UseTempDB
		{
			get { return this.Select.UseTempDB; }
			set 
			{ 
				this.Select.UseTempDB = value; 
				Dirty = true;
			}
		}

		public bool AutoRunQuery 
		{
			get { return this.Select.AutoRunQuery; }
			set { this.Select.AutoRunQuery = value; Dirty = true; }
		}

		public bool KeepLogList 
		{
			get { return this.Select.KeepLogList; }
			set 
			{ 
				this.Select.KeepLogList = value;
				Dirty = true;
				// Turning history off empties it at once; turning it back on does not bring old
				// entries back.
				if(!this.Select.KeepLogList)
				{
					this.Select.FileHistory.Clear();
				}
			}
		}

		public String Version 
		{
			get { return this.Select.ConfigVersion; }
			// Unlike the other setters this one does not mark the options dirty.
			set { this.Select.ConfigVersion = value; }
		}

		public String DBFileName 
		{
			get { return this.Select.DBFileName; }
			set { this.Select.DBFileName = value; Dirty = true; }
		}

		public int LogListMaximum 
		{
			get { return this.Select.LogListMaximum; }
			set 
			{ 
				// Clamped to 1..9: setting 12 stores 9, and 0 or a negative stores 1.
				this.Select.LogListMaximum = value > 9 ? 9 : value; 
				this.Select.LogListMaximum = this.Select.LogListMaximum < 1 ? 1 : this.Select.LogListMaximum;
				Dirty = true;
				// Keeps the newest entries. The queue enumerates oldest first, so history a,b,c,d
				// with a maximum of 2 copies all four and enqueues allfiles[2] and allfiles[3],
				// leaving c,d.
				if(this.Select.FileHistory.Count > this.Select.LogListMaximum)
				{
					String[] allfiles = new String[this.Select.FileHistory.Count];
					int i = 0;
					foreach(string file in this.Select.FileHistory)
					{
						allfiles[i++] = file;
					}
					this.Select.FileHistory = new Queue(this.Select.LogListMaximum);
					for(i = 0; i < this.Select.LogListMaximum; i++)
					{
						this.Select.FileHistory.Enqueue(allfiles[allfiles.Length - this.Select.LogListMaximum + i]);
					}
				}
			}
		}


		/// <summary>
		/// Returns true if at least one file was added. Matching ignores case, and a name already
		/// present keeps its place in the queue. A duplicate later in validFiles is skipped,
		/// because the first copy is already in the history when it is checked.
		/// </summary>
		public bool AddToHistoryList(ArrayList validFiles)
		{
			bool ObjectChanged = false;
			bool NewFile;

			foreach(string file in validFiles)
			{
				NewFile = true;
				foreach(String existingFile in this.Select.FileHistory)
				{
					if(string.Compare(file, existingFile, true) == 0)
					{
						NewFile = false;
					}
				}
				if(NewFile)
				{
					// When the history is full the oldest entry is dropped first, so the count
					// never rises past LogListMaximum through this method.
					if(this.Select.FileHistory.Count == this.Select.LogListMaximum)
						this.Select.FileHistory.Dequeue();
					this.Select.FileHistory.Enqueue(file);
					ObjectChanged = true;
					Dirty = true;
				}
			}

			return ObjectChanged;
		}

			public void ClearAllGridDesigns()
		{
			this.Select.GridDesign.Clear();
		}

		public void ClearAllFormDesigns()
		{
			this.Select.FormDesign.Clear();
		}

		public void ClearGridDesignOnForm(string formName, string gridName)
		{
			// Walks backwards so RemoveAt does not shift entries that have not been checked yet;
			// the names are compared case-sensitively.
			for(int i = this.Select.GridDesign.Count-1;i>=0;i--)
			{
				if (((TDLSGridDesign)this.Select.GridDesign[i]).FormName == formName && ((TDLSGridDesign)this.Select.GridDesign[i]).GridName == gridName)
					this.Select.GridDesign.RemoveAt(i);
			}
		}
		
		/// <summary>
		/// Don't want a delegate on the actual collection.  Build New arraylist based on 
		/// the FormName and GridName supplied
		/// </summary>
		/// <param name="formName"></param>
		/// <param name="gridName"></param>
		/// <returns></returns>
		public ArrayList GetColumnData(string formName, string gridName)
		{
			// Names are compared case-insensitively here. The list holds the same entry objects as
			// GridDesign, so changing a returned entry changes the stored options.
			ArrayList columnData = new ArrayList();
			foreach(TDLSGridDesign col in this.Select.GridDesign)
			{
				if(String.Compare(col.FormName, formName, true) == 0 & String.Compare(col.GridName, gridName, true) == 0)
				{
					columnData.Add(col);
				}
			}
			return columnData;
		}

		/// <summary>
		/// For a form with AutoFitColumns, resizes each stored column to its widest text and widens
		/// the last returned column to fill the grid. The widths are written into the shared
		/// entries, so a later Save persists them. formName must exactly match an existing form
		/// design, because the GetFormDesign result is dereferenced without a null check.
		/// </summary>
		public ArrayList GetColumnData(string formName, string gridName, DataGrid dGrid, DataTable dTable, Graphics g, Font gridFont, Font headerFont)
		{

			int wasSpecifiedCount = 0;
			int totalWidth = 0;
			int allWidth = dGrid.Width - dGrid.RowHeaderWidth;
			int borderCount = 2;

			Size s = SystemInformation.Border3DSize;
			// The usable width takes two 3D borders off: a grid 800 wide with a 40-pixel row
			// header and 2-pixel borders gives 760 - 4 = 756.
			int width = allWidth-borderCount*s.Width;
			

			ArrayList columnData = new ArrayList();

			foreach(TDLSGridDesign col in this.Select.GridDesign)
			{
				if(String.Compare(col.FormName, formName, true) == 0 & 
					String.Compare(col.GridName, gridName, true) == 0)
				{
					if(this.GetFormDesign(formName).AutoFitColumns)
					{
						for(int i = 0;i<dTable.Columns.Count;i++)
						{
							// Matches a grid entry to a table column by caption, ignoring case; an
							// entry with no matching column keeps its stored width.
							if(String.Compare(dTable.Columns[i].Caption, col.ColumnEntity.Name, true) == 0)
							{
								// The appended "0" adds one character of padding. The header is
								// measured in headerFont and the cells in gridFont.
								SizeF n = g.MeasureString(dTable.Columns[i].Caption + "0", headerFont);
								col.ColumnWidth = (int)n.Width;
								foreach(DataRow dr in dTable.Rows)
								{
									// A cell value that is not a string becomes null here and is
									// measured as just "0".
									string val = dr[i] as String;
									SizeF s1 = g.MeasureString(val + "0", gridFont);
									int width1 = (int)s1.Width;
									if(width1 > col.ColumnWidth)
									{
										col.ColumnWidth = width1;
									}
								}
								break;
							}
						}

						wasSpecifiedCount++;
					}

					columnData.Add(col);
				}
			}

			for(int i = 0;i<columnData.Count;i++)
			{
				totalWidth += ((TDLSGridDesign)columnData[i]).ColumnWidth;
			}

			// The extra space goes to the last entry in GridDesign order, not the highest
			// ColumnPostion. With 756 available and columns summing to 600, that column grows by
			// 156.
			if(totalWidth < width && columnData.Count > 0)
			{
				((TDLSGridDesign)columnData[columnData.Count-1]).ColumnWidth += width-totalWidth;
			}

			return columnData;
		}

		/// <summary>
		/// Appends without checking for an existing entry with the same form, grid and column.
		/// </summary>
		public void AddColumnToGrid(string formName, string gridName, ColumnSelectionEntity columnEntity, int columnPosition, int columnWidth)
		{
			TDLSGridDesign tgd = new TDLSGridDesign();
			tgd.FormName = formName;
			tgd.GridName = gridName;
			tgd.ColumnEntity = columnEntity;
			tgd.ColumnPostion = columnPosition;
			tgd.ColumnWidth = columnWidth;
			this.Select.GridDesign.Add(tgd);
		}

		public void AddFormDesign(string formName, Point location, Size size, bool centerControl, FormWindowState windowState, int splitTopPercent, int splitBottomPercent)
		{
			TDLSFormDesign tfd = new TDLSFormDesign();
			tfd.FormName = formName;
			tfd.Location = location;
			tfd.Size = size;
			// Every form design created here starts with auto-fit columns and CodeCreated set.
			tfd.AutoFitColumns = true;
			tfd.CodeCreated = true;
			tfd.CenterControl = centerControl;
			tfd.WindowState = windowState;
			tfd.SplitTopPercent = splitTopPercent;
			tfd.SplitBottomPercent = splitBottomPercent;

			this.Select.FormDesign.Add(tfd);
		}

		/// <summary>
		/// Returns the first design whose name matches exactly, with case, or null when none does.
		/// </summary>
		public TDLSFormDesign GetFormDesign(string formName)
		{
			TDLSFormDesign returnValue = null;
			foreach(TDLSFormDesign tfd in this.Select.FormDesign)
			{
				if(tfd.FormName == formName)
				{
					returnValue = tfd;
					break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Same filter as the two-argument GetColumnData, but with case-sensitive name matching.
		/// </summary>
		public ArrayList FindGridDesigns(string formName, string gridName)
		{
			ArrayList returnValue = new ArrayList();
			foreach(TDLSGridDesign gridDesign in Select.GridDesign)
			{
				if(gridDesign.FormName == formName && gridDesign.GridName == gridName)
				{
					returnValue.Add(gridDesign);
				}
			}

			return returnValue;
		}
	}
}
