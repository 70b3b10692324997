/*
 * Holds the inputs of a list file action as plain get/set properties: a target list URL, file
 * names or URLs, a disk path and a filter pattern.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
	[Serializable]
	public class ListFileInfo : WSSEntityBase
	{
		#region Fields
		private string listUrl;
		/// <summary>
		/// This starts as an empty list, so FileUrls is not null until a caller sets it; fileNames
		/// has no such default and starts null.
		/// </summary>
		private List<string> fileUrls = new List<string>();
		private List<string> fileNames;
		private string filterPattern;
		private string diskFilePath;
		private string checkInComments;
		private SPCheckinType? checkInType;
		#endregion

		#region Properties

		[XmlAttribute]
		public List<String> FileNames
		{
			get { return fileNames;}
			set{ fileNames = value ;}
		}

		/// <summary>
		/// Lets a design-time property grid edit the URLs with the standard string collection
		/// editor.
		/// </summary>
		[Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public List<String> FileUrls
		{
			get { return fileUrls;}
			set{ fileUrls = value;}
		}

		public string ListUrl
		{
			get{ return listUrl;  }
			set{ listUrl = value; }
		}

		public string DiskFilePath
		{
			get{ return diskFilePath;}
			set{ diskFilePath = value ;}
		}

		public string FilterPattern
		{
			get{ return filterPattern;}
			set{ filterPattern = value ;}
		}
		#endregion
	}
}
