namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// Constants common to the multiple modules of the TDLS system
	/// </summary>
	public class Constants
	{
		///<summary>
		///Used to make sure trace is matching based on complete eventCode
		///ie,  jke.jkdfkjdf , when match happens, need a trailing dot.
		///</summary>
		public const string EventCodeSuffix = ".*";

		///<summary>
		///Used when adding permanent query.
		///</summary>
		public const string RemoveAllFilterMsg = "RemoveAllFilterMsg";

		///<summary>
		///characters used for a new event code.
		///</summary>
		public static readonly char[] EventCodeSuffixChars = EventCodeSuffix.ToCharArray();
		/// <summary>
		/// The colon before ffff is the culture's time separator rather than a decimal point. ffff
		/// keeps ten-thousandths of a second, and Z is copied literally with no conversion to UTC.
		/// </summary>
		public const string DateTimePattern = "yyyy-MM-dd HH:mm:ss:ffffZ";
	}
}
