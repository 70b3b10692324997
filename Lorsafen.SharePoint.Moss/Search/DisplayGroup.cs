/*
 * Holds one display group for XmlSerializer: name, description and the display flag become
 * attributes, and the scopes become child elements named DisplayScope.
 */
using System;
using System.Xml.Serialization;

namespace Lorsafen.SharePoint.Moss.Search
{
	[Serializable]
	public class DisplayGroup
	{
		#region "Private fields"
		/// <summary>
		/// Not created here, so it stays null unless set or filled by deserialization.
		/// </summary>
		private DisplayScopesCollection displayScopes;
		private string description;
		private bool displayInAdvancedSearch;
		private string name;
		#endregion

		#region Properties
		[XmlAttribute]
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		[XmlAttribute]
		public bool Display
		{
			// This is written under the attribute name Display, so renaming the property changes
			// the XML format.
			get { return displayInAdvancedSearch; }
			set { displayInAdvancedSearch = value; }
		}

		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[XmlElement("DisplayScope")]
		public DisplayScopesCollection DisplayScopes
		{
			get { return displayScopes; }
			set { displayScopes = value; }
		}
		#endregion 

	}
}
