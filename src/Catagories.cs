using System;
using System.Drawing;
using System.Windows.Forms;
using Minerex.Financial.TraLogViewer.Entities;

namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// This class is used to describe a set of custom "Custom UI Catagories" for the LogViewer.
	/// This would be used to allow a user to edit catagories such that the Viewer always has a
	/// catagory mapped to correct Query values.
	/// </summary>
	[Serializable]
	public class Catagories
	{
		public Catagories()
		{
		}

		#region Gui Design class
		/// <summary>
		///  Handles serializing/deserializing grid columns parameters
		/// </summary>
		[Serializable]
		public class TDLSGridDesign
		{

			#region private variables

			string formName;       // in which the grid is
			string gridName;       // label in which the grid is hosted
			/// <summary>
			/// Also holds the column name, position and width, separately from ColumnPostion and
			/// ColumnWidth below.
			/// </summary>
			ColumnSelectionEntity  colEntity;  // contains column Name , Position and width
			int colPosition;
			int colWidth;
			#endregion

			#region accessors and public members
			public string FormName
			{
				get {return formName;}
				set {formName = value;}
			}

			public string GridName 
			{
				get {return gridName;}
				set {gridName = value;}
			}

			public ColumnSelectionEntity ColumnEntity 
			{
				get {return colEntity;}
				set {colEntity = value;}
			}

			public int ColumnPostion 
			{
				get {return colPosition;}
				set {colPosition = value;}
			}

			public int ColumnWidth 
			{
				get {return colWidth;}
				set {colWidth = value;}
			}
			#endregion

			public TDLSGridDesign()
			{

			}

			

		}

		
		/// <summary>
		///  Handles serializing/deserializing Window Controls and their parameters..
		/// </summary>
		[Serializable]
		public class TDLSFormDesign
		{

			#region private variables

			private string name;          // this will be the form name
			/// <summary>
			/// Location and size start at zero, so a form that was never saved reads back as a 0,0
			/// origin with an empty size.
			/// </summary>
			private Point location = new Point (0,0);
			private Size  size = new Size(0,0);
			private bool  centerControl;
			private bool  autoFitColumns;
			private bool  codeCreated;
			private FormWindowState windowState;
			/// <summary>
			/// The split percentages default to zero when no value was saved.
			/// </summary>
			private int     splitTopPercent;       
			private int     splitBottomPercent;
			#endregion

			#region accessors and public members
				public string FormName
				{
					get {return name;}
					set {name = value;}
				}

				public Point Location 
				{
					get {return location;}
					set {location = value;}
				}

				public Size Size 
				{
					get {return size;}
					set {size = value;}
				}

				public bool CenterControl 
				{
					get {return centerControl;}
					set {centerControl = value;}
				}
				public bool AutoFitColumns 
				{
					get {return autoFitColumns;}
					set {autoFitColumns = value;}
				}
				public bool CodeCreated 
				{
					get {return codeCreated;}
					set {codeCreated = value;}
				}
				public FormWindowState WindowState
				{
					get {return windowState;}
					set {windowState = value;}
				}
				public int SplitTopPercent 
				{
					get {return splitTopPercent;}
					set {splitTopPercent = value;}
				}
				public int SplitBottomPercent 
				{
					get {return splitBottomPercent;}
					set {splitBottomPercent = value;}
				}
			#endregion

		    public TDLSFormDesign()
			{
			}
		}

		/// <summary>
		///  Handles serializing/deserializing global selections
		/// </summary>
		[Serializable]
		public class TDLSGlobalSelections
		{

			#region private variables

			private bool useGMT;
			/// <summary>
			/// The history list is on by default and keeps 4 entries until the user changes it.
			/// </summary>
			private bool keepHistoryList = true;
			private int maxHistoryCount  = 4;
			#endregion

			#region accessors and public members
			public bool UseGMT
			{
				get {return useGMT;}
				set {useGMT = value;}
			}

			public bool KeepHistoryList 
			{
				get {return keepHistoryList;}
				set {keepHistoryList = value;}
			}

			public int MaxHistoryCount 
			{
				get {return maxHistoryCount;}
				set 
				{
					// Values above 9 are cut to 9 and values below 1 (including zero and
					// negatives) are raised to 1, so the stored count always stays in 1..9; for
					// example, 15 stores 9 and 0 stores 1.
					maxHistoryCount = value > 9 ?  9 : value;
					maxHistoryCount = maxHistoryCount < 1 ? 1 : maxHistoryCount;
				}
			}
			#endregion

			public TDLSGlobalSelections()
			{
			}
		}
		#endregion
	}
}
