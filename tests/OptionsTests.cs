/*
 * Tests the shared Options instance: saving and loading its file, falling back to defaults on a
 * file of another version or a file that is not SOAP, clamping and trimming of the file history,
 * DirtyChanged events, and looking up form and grid designs. Each test starts with Reset, so what
 * one test changes is wiped before the next one begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Minerex.Financial.Core.Logging.Common;
using Minerex.Financial.TraLogViewer.Entities;
using Xunit;
using static Minerex.Financial.Core.Logging.Common.Catagories;

public class OptionsTests
{
	/// <summary>
	/// The file the tests expect Options to read and write; they delete it or overwrite it
	/// directly.
	/// </summary>
	static readonly string OptionsPath = Path.GetTempPath() + "CustomizedOptions.config";

	/// <summary>Deletes the options file so that Load falls back to the defaults.</summary>
	static Options Reset()
	{
		// Loading on the instance from GetInstance replaces whatever an earlier test set on it.
		Options options = Options.GetInstance();
		File.Delete(OptionsPath);
		options.Load();
		return options;
	}

	static ArrayList Paths(params string[] paths)
	{
		return new ArrayList(paths);
	}

	[Fact]
	public void SavedOptionsComeBackAfterLoad()
	{
		Options options = Reset();
		options.UseTempDB = false;
		// A 5000-character value is saved first and then "short", so the load fails the check if
		// the second save leaves part of the longer file behind.
		options.DBFileName = new string('x', 5000);
		options.Save();
		options.DBFileName = "short";
		options.Save();
		// Changed after the save, so Load must bring back false from the file.
		options.UseTempDB = true;
		options.Load();

		Assert.Equal("short", options.DBFileName);
		Assert.False(options.UseTempDB);
		// Loaded options still hold the default grid designs, whose first column in
		// dgMessageProperties is Keyword.
		Assert.Equal("Keyword", ((TDLSGridDesign)options.FindGridDesigns("TDLS Message Report", "dgMessageProperties")[0]).ColumnEntity.Name);
	}

	[Fact]
	public void FileOfAnotherVersionOrNotSoapIsReplacedByDefaults()
	{
		string[] defaultForms = { "TDLS Message Report", "TDLS Message Details", "TDLS Transaction Report", "TDLS Query Builder", "TDLS Filter Controller", "TDLS Options" };
		Options options = Reset();
		// The default version is remembered so the test can check that a file saved with another
		// version, or a broken file, gives defaults back: the same version, LogListMaximum 4 and
		// the six default forms in this order.
		string version = options.Version;

		options.Version = "another version";
		options.ClearAllFormDesigns();
		options.LogListMaximum = 7;
		options.Save();
		options.Load();
		Assert.Equal(version, options.Version);
		Assert.Equal(4, options.LogListMaximum);
		for(int i = 0; i < defaultForms.Length; i++)
			Assert.Equal(defaultForms[i], ((TDLSFormDesign)options.Select.FormDesign[i]).FormName);

		// A file that is not a SOAP document also gives the six default forms, and a second Load
		// after it still gives the default version.
		File.WriteAllText(OptionsPath, "not a SOAP document");
		options.ClearAllFormDesigns();
		options.Load();
		Assert.Equal(defaultForms.Length, options.Select.FormDesign.Count);
		options.Load();
		Assert.Equal(version, options.Version);
	}

	[Fact]
	public void LogListMaximumKeepsOneToNineAndCutsHistory()
	{
		Options options = Reset();
		options.KeepLogList = true;
		options.LogListMaximum = 9;
		// Five paths fit under a maximum of nine.
		options.AddToHistoryList(Paths("/a", "/b", "/c", "/d", "/e"));

		// Lowering the maximum to 3 trims the history to 3. Setting 15 clamps to 9. Setting 0
		// clamps to 1 and trims to one path. Turning KeepLogList off empties the history.
		options.LogListMaximum = 3;
		Assert.Equal(3, options.Select.FileHistory.Count);
		options.LogListMaximum = 15;
		Assert.Equal(9, options.LogListMaximum);
		options.LogListMaximum = 0;
		Assert.Equal(1, options.LogListMaximum);
		Assert.Single(options.Select.FileHistory);
		options.KeepLogList = false;
		Assert.Empty(options.Select.FileHistory);
	}

	[Fact]
	public void AddToHistoryListAddsNewPathsAndDropsOldest()
	{
		Options options = Reset();
		// Turning KeepLogList off empties the history, so the list starts empty here.
		options.KeepLogList = false;
		options.KeepLogList = true;
		options.LogListMaximum = 2;

		Assert.True(options.AddToHistoryList(Paths("/logs/a.log", "/logs/b.log")));
		// Paths are compared without case, so "/LOGS/A.LOG" matches "/logs/a.log", nothing is
		// added and false is returned.
		Assert.False(options.AddToHistoryList(Paths("/LOGS/A.LOG")));
		// With a maximum of 2, adding c drops the oldest path, a, which leaves b then c.
		Assert.True(options.AddToHistoryList(Paths("/logs/c.log")));
		Assert.Equal(new object[] { "/logs/b.log", "/logs/c.log" }, options.Select.FileHistory.ToArray());
	}

	[Fact]
	public void DirtyChangedReportsEachChangeAfterSaveAndCleanOnSave()
	{
		Options options = Reset();
		List<bool> seen = new List<bool>();
		// Records the IsDirty value of each DirtyChanged event.
		Options.DirtyChangedHandler handler = (sender, e) => seen.Add(e.IsDirty);
		Action[] changes =
		{
			() => options.UseGMT = false,
			() => options.UseTempDB = false,
			() => options.AutoRunQuery = true,
			() => options.KeepLogList = true,
			() => options.DBFileName = "db",
			() => options.LogListMaximum = 5,
			() => options.AddToHistoryList(Paths(Guid.NewGuid().ToString())),
		};
		options.DirtyChanged += handler;
		try
		{
			foreach(Action change in changes)
			{
				seen.Clear();
				change();
				// Each change must raise exactly two events: true for the change, then false from
				// the Save.
				options.Save();
				Assert.Equal(new[] { true, false }, seen);
			}
			seen.Clear();
			// Adding only paths that are already in the history changes nothing, so no event is
			// raised.
			options.AddToHistoryList(new ArrayList(options.Select.FileHistory));
			Assert.Empty(seen);
		}
		finally
		{
			// Removed in finally so that the shared instance stops adding to this list after the
			// test.
			options.DirtyChanged -= handler;
		}
	}

	[Fact]
	public void GridDesignsAreFoundByFormAndGrid()
	{
		Options options = Reset();
		// GetFormDesign matches form names with case, and so does FindGridDesigns. GetColumnData
		// found the 2 columns with different case, so it ignores case.
		Assert.Equal(new Size(1000, 800), options.GetFormDesign("TDLS Options").Size);
		Assert.Null(options.GetFormDesign("tdls options"));

		Assert.Equal(2, options.GetColumnData("tdls message report", "DGMESSAGEPROPERTIES").Count);
		Assert.Empty(options.FindGridDesigns("tdls message report", "dgMessageProperties"));
		ArrayList found = options.FindGridDesigns("TDLS Message Report", "dgMessageProperties");
		Assert.Equal("Value", ((TDLSGridDesign)found[1]).ColumnEntity.Name);

		// Clearing one grid on one form leaves that form's other grid (10 columns) and the same
		// grid name on another form (2 columns).
		options.ClearGridDesignOnForm("TDLS Message Report", "dgMessageProperties");
		Assert.Empty(options.GetColumnData("TDLS Message Report", "dgMessageProperties"));
		Assert.Equal(10, options.GetColumnData("TDLS Message Report", "dgMessagesFound").Count);
		Assert.Equal(2, options.GetColumnData("TDLS Message Details", "dgMessageProperties").Count);

		// A form and a column added at run time are found by name, and the last argument of
		// AddColumnToGrid comes back as ColumnWidth.
		options.AddFormDesign("New Form", new Point(1, 2), new Size(3, 4), false, FormWindowState.Maximized, 10, 20);
		options.AddColumnToGrid("New Form", "dgNew", new ColumnSelectionEntity("Col", "Col Default", ColumnSelectionEntity.ColumnSelectionType.String), 1, 50);
		Assert.Equal(FormWindowState.Maximized, options.GetFormDesign("New Form").WindowState);
		TDLSGridDesign added = (TDLSGridDesign)options.FindGridDesigns("New Form", "dgNew")[0];
		Assert.Equal("Col", added.ColumnEntity.Name);
		Assert.Equal(50, added.ColumnWidth);
	}

	[Fact]
	public void GetColumnDataFitsColumnsToTextAndFillsGridWidth()
	{
		Options options = Reset();
		DataTable table = new DataTable();
		table.Columns.Add("Keyword");
		table.Columns.Add("Value");
		// A Keyword cell of 60 'W's, so the column must widen to fit its text.
		string wide = new string('W', 60);
		table.Rows.Add(wide, "v");

		using(DataGrid grid = new DataGrid())
		using(Graphics g = grid.CreateGraphics())
		{
			grid.Width = 2000;
			ArrayList columns = options.GetColumnData("TDLS Message Report", "dgMessageProperties", grid, table, g, grid.Font, grid.HeaderFont);
			TDLSGridDesign keyword = (TDLSGridDesign)columns[0];
			TDLSGridDesign value = (TDLSGridDesign)columns[1];

			Assert.True(keyword.ColumnWidth >= (int)g.MeasureString(wide, grid.Font).Width);
			// Width left for columns: grid width minus the row header and two 3D borders. The two
			// columns must add up to exactly this.
			int gridWidth = grid.Width - grid.RowHeaderWidth - 2 * SystemInformation.Border3DSize.Width;
			Assert.Equal(gridWidth, keyword.ColumnWidth + value.ColumnWidth);
			// The Value column, holding only "v", takes the rest of the width, which is more than
			// "Value0" measured in the header font.
			Assert.True(value.ColumnWidth > (int)g.MeasureString("Value0", grid.HeaderFont).Width);
		}
	}
}
