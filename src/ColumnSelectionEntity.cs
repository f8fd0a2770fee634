using System;

namespace Minerex.Financial.TraLogViewer.Entities
{
	/// <summary>
	/// Describes a column that a log viewer grid can show: its name, its default value and the
	/// type of the values it selects. Stored in the options file through SoapFormatter.
	/// </summary>
	[Serializable]
	public class ColumnSelectionEntity
	{
		/// <summary>
		/// Type of the values a column selects.
		/// </summary>
		public enum ColumnSelectionType
		{
			String
		}

		private string name;
		private string defaultValue;
		private ColumnSelectionType selectionType;

		public string Name
		{
			get {return name;}
		}

		public ColumnSelectionEntity(string name, string defaultValue, ColumnSelectionType selectionType)
		{
			this.name = name;
			this.defaultValue = defaultValue;
			this.selectionType = selectionType;
		}
	}
}
