/*
 * Holds the settings of one search scope in a form XmlSerializer can read and write. Each scalar
 * setting maps to an XML attribute, and the rules map to child elements.
 */
using System;
using System.Xml.Serialization;

namespace Lorsafen.SharePoint.Moss.Search
{
	[Serializable]
	public class SearchScope
	{
		private ScopeType _scopeType;
		private string _name;
		private string _resultsPage;
		private bool _replace;
		private string _description;

		/// <summary>
		/// The field initializer runs for both constructors, so a new scope starts with an empty
		/// rule collection rather than null.
		/// </summary>
		private SearchRulesCollection _searchRules = new SearchRulesCollection();

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to rebuild a scope, then fills
		/// the properties from the XML.
		/// </summary>
		public SearchScope()
		{
		}

		public SearchScope ( ScopeType scopeType, string name, string resultsPage, bool replace, string description )
		{
			_scopeType = scopeType;
			_name = name;
			_resultsPage = resultsPage;
			_replace = replace;
			_description = description;
		}

		[XmlAttribute]
		public ScopeType Type
		{
			get
			{
				return _scopeType;
			}
			set
			{
				_scopeType = value;
			}
		}

		[XmlAttribute]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		[XmlAttribute]
		public string ResultsPage
		{
			get
			{
				return _resultsPage;
			}
			set
			{
				_resultsPage = value;
	}
		}

		/// <summary>
		/// The rules are written as elements named Rule.
		/// </summary>
		[XmlElement( "Rule" )]
		public SearchRulesCollection Rules
		{
			get
			{
				return _searchRules;
			}
			set
			{
				_searchRules = value;
			}
		}

		[XmlAttribute]
		public bool Replace
		{
			get
			{
				return _replace;
			}
			set
			{
				_replace = value;
			}
		}

		[XmlAttribute]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
	}
}
