/*
 * Holds the name of an stsadm operation and a string dictionary of the arguments for it, as a
 * serializable entity. Both properties only read and write their backing fields, with no checks or
 * defaults added on access.
 */
using System;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Xml.Serialization;

using Microsoft.SharePoint;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
	/// <summary>
	/// This class Collates information 
	/// </summary>
	[Serializable]
	[SafClass(
		Title = "StsAdmin Command",
		ReleaseStatus = Attributes.ReleaseStatus.Released,
		DisableDocumentation = false,
		ContactAuthorEmail = "support@vendor.example",
		Summary = @"This class Collates information about the name of the StsAdm Operation and the arguments/parameters that will be passed to it.",
		Remarks = @"Use this class when you wish to support the StsAdmin Action.")]
	public class StsAdminCommand : WSSEntityBase
	{
		#region Fields

		/// <summary>
		/// Has no default, so Operation stays null until it is set.
		/// </summary>
		private string operation;

		/// <summary>
		/// Starts as an empty dictionary, so an operation with no arguments gives an empty argument
		/// set, not null.
		/// </summary>
		private SerializableStringDictionary arguments = new SerializableStringDictionary();
		#endregion

		#region Properties
		[SafProperty(
			Summary = "Required. Defines a dictionary of Arguments that are passed in for the given operation.",
			Title = "StsAdm Arguments",
			Remarks = "TODO. Alex - can you describe the default bit ?",
			Example = "<dictionary><entry key=\"url\" value=\"${CurrentWeb.Url}\"/><entry key=\"name\" value=\"SAF Demo Group\"/><entry key=\"description\" value=\"This is a group created by SAF\"/><entry key=\"ownerlogin\" value=\"${CurrentUser}\"/><entry key=\"type\" value=\"owner\"/></dictionary>"
		)]
		public SerializableStringDictionary Arguments
		{
			get{ return arguments; }
			// Any value is stored as given, including null, which replaces the empty default
			// dictionary so that Arguments can then return null.
			set{ arguments = value ;}
		}

		/// <summary>
		/// The value is the bare operation name that follows -o, as in the example, not the whole
		/// command line.
		/// </summary>
		[SafProperty(
			Summary = "Required. TODO ",
			Title = "StsAdm Operation / Command",
			Remarks = "This operation should match the '-o [operation] that is used from a command line when using stsadm.",
			Example = "creategroup"
		)]
		public string Operation
		{
			get{ return operation; }
			// Stored as given, with no trimming or check against known operations.
			set{ operation = value;}
		}
		
		#endregion
	}
}
