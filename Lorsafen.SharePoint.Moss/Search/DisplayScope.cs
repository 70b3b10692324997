/*
 * Describes one scope in a display group as three XML attributes: its name, whether it is the
 * default, and its ScopeType.
 */
using System;
using System.Xml.Serialization;

namespace Lorsafen.SharePoint.Moss.Search
{
	[Serializable]
	public class DisplayScope
	{
		#region "Private fields"
		private string name;
		private bool defaultScope;
		private ScopeType type;
		#endregion 
		
		#region Properties
		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[XmlAttribute]
		public bool Default
		{
			get { return defaultScope; }
			set { defaultScope = value; }
		}

		/// <summary>
		/// XmlSerializer writes the enum member's name, and reading an unknown name fails.
		/// </summary>
		[XmlAttribute]
		public ScopeType Type
		{
			get { return type; }
			set { type = value; }
		}
		#endregion 


	}
}
