/*
 * Stores a property name, a value to match and a match type, and turns them into a small
 * PropertyFilter XML fragment on request. The constructor builds one XmlTextWriter that writes
 * through a StringWriter into a StringBuilder. ToXml reuses that chain on every call without
 * locking, so one instance should not be used from several threads at once.
 */
using System.Text;
using System.Xml;
using System.IO;


namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// Holds a property/value filter and writes it as XML.
	/// </summary>
	public class PropValFilter
	{
		public const string ExactMatchText    = "ExactMatch";
		public const string ContainsMatchText = "Contains";

		private string property;
		private string val;
		private string matchType;

        private XmlTextWriter _xmlWriter;
        private StringWriter _strWriter;
        private StringBuilder _strBuilder;
 
        /// <summary>
        /// The comparison is ordinal, so ContainsMatchText, null or a differently cased
        /// "exactmatch" all count as not exact.
        /// </summary>
        public bool IsExactMatch
        {
            get
            {
                return (this.matchType == ExactMatchText);
            }
        }
        public string MatchType
        {
            get
            {
                return matchType;
            }
        }
        
        public string Property
        {
            get
            {
                return this.property;
            }
        }
        public string Value
        {
            get
            {
                return this.val;
            }
        }

		public PropValFilter (string p, string v, string m)
		{
			property = p;
			val = v;
			matchType = m;

            _strBuilder = new System.Text.StringBuilder();
            _strWriter  = new StringWriter(_strBuilder);
            _xmlWriter  = new XmlTextWriter (_strWriter); 

		}

        public string ToXml ()
        {
            // The builder is shared across calls, so clearing it first makes each call return only
            // the fragment it writes now.
            this._strBuilder.Length = 0;
            this._xmlWriter.WriteStartElement ("PropertyFilter");
            this._xmlWriter.WriteStartElement ("property");
            this._xmlWriter.WriteString (this.property);
            this._xmlWriter.WriteEndElement ();
            this._xmlWriter.WriteStartElement ("value");
            // The property name is written as element text, while the value and match type are
            // written as attributes of the value element.
            this._xmlWriter.WriteStartAttribute ("valueToMatch","");
            this._xmlWriter.WriteString (this.val);
            this._xmlWriter.WriteEndAttribute ();
            this._xmlWriter.WriteStartAttribute ("matchType", "");
            this._xmlWriter.WriteString (this.matchType);
            this._xmlWriter.WriteEndAttribute ();
            this._xmlWriter.WriteEndElement ();
            this._xmlWriter.WriteEndElement ();
            return this._strBuilder.ToString ();
        }

	}
}
