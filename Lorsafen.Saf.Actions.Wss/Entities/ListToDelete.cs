/*
 * Names a list to delete by ListName, with optional Destroy and ListItemsOnly flags.
 */
using System;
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
	public class ListToDelete : WSSEntityBase
	{
		#region Fields

		private string listName;
		private bool? destroy;
		private bool? listItemsOnly; 
		#endregion

		#region Properties
		/// <summary>
		/// Nullable with IsNullable set, so an unset flag is written as an element marked xsi:nil
		/// rather than omitted, which keeps unset apart from false.
		/// </summary>
		[XmlElement(IsNullable=true)]
		public bool? ListItemsOnly
		{
			get{ return listItemsOnly;}
			set{ listItemsOnly = value ;}
		}

		[XmlElement(IsNullable=true)]
		public bool? Destroy
		{
			get{ return destroy;}
			set{ destroy = value ;}
		}

		[XmlAttribute]
		public string ListName
		{
			get{ return listName;}
			set{ listName = value ;}
		}
		#endregion
	}
}
