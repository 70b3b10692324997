/*
 * Holds the settings that pick out one web part on one page and the property values meant for it.
 * FolderUrl and PageName locate the page, WebPartID picks the part within it, PersonalizationScope
 * chooses which view of its properties applies, and the dictionary carries the name-to-value
 * pairs. The class is marked Serializable, and each setting carries SafProperty metadata: title,
 * example, required flag and input hint. The accessors only read and write private fields and add
 * no checks or defaults, so any validation or defaulting is left to the code that uses the entity.
 */
namespace Lorsafen.Saf.Actions.Wss.Entities
{
	using System;
	using System.Collections.Generic;
	using Lorsafen.Saf.Attributes;
	using Lorsafen.Saf.Engine;
	using System.Web.UI.WebControls.WebParts;
using Lorsafen.Utils;
	/// <summary>
	/// Defines a set of parameters for a SharePoint Web Part.
	/// </summary>
	[Serializable]
    [SafClass(Title = "Web Part property Information",
    ReleaseStatus = ReleaseStatus.Stable,
    Summary = "Defines a set of parameters for a SharePoint Web Part.")]
	public class WebPartPropertiesInfo : WSSEntityBase
	{
		/// <summary>
		/// Specifies the List 'RootFolder' property
		/// </summary>
		[SafProperty(Summary = @"Specifies the name of the list in the current web.",
		Title = "Folder Url",
		Example = @"http://${CurrentWeb.Url}/Shared%20Documents",
		Required = true, InputHint = InputHint.FolderSelector)]
		public string FolderUrl
		{
			// Returns the stored text unchanged. A folder Url written with an expression, as in
			// the ${CurrentWeb.Url} example, is kept exactly as written here.
			get { return folderUrl; }
			set { folderUrl = value; }
		}


		/// <summary>
		/// Specifies the Name of the page located in 'List Root Folder'.
		/// </summary>
		[SafProperty(Summary = @"Relative Url for the page containing the WebPart.",
		Title = "Page name.",
		Example = @"Pages/MyPages.aspx",
		Required = true, InputHint = InputHint.FileSelector)]
		public string PageName
		{
			// The example shows a path read relative to the folder, but the folder and the page
			// name are kept as two separate values and are not joined here.
			get { return pageName; }
			set { pageName = value; }
		}

		/// <summary>
		/// Specifies the WebPart ID used to identify the web part in a page.
		/// </summary>
		[SafProperty(Summary = @"WebPart ID to identify the webpart in a page.",
		Title = "WebPart Unique ID",
		Example = @"g_e690c60f-a95d-4954-94d9-2fca70393ebe",
		Required = true, InputHint = InputHint.FileSelector)]
		public string WebPartID
		{
			// The ID is held as a plain string, so its format is not checked when it is set.
			get { return webPartID; }
			set { webPartID = value; }
		}

		/// <summary>
		/// Indicates the personalization personalizationScope for a WebPartManager object or the
		/// personalization personalizationScope that applies to a property on a Web Parts control.
		/// </summary>
		[SafProperty(Summary = @"Indicates the personalization personalizationScope for a WebPartManager object or the personalization personalizationScope that applies to a property on a Web Parts control.",
		Title = "Personalization Scope",
		Example = @"Shared",
		Required = true, InputHint = InputHint.DropDownList)]
		public PersonalizationScope PersonalizationScope
		{
			// PersonalizationScope is an enum value type, so a new entity holds the enum's zero
			// value until this setter is called.
			get { return personalizationScope; }
			set { personalizationScope = value; }
		}

		/// <summary>
		/// Serializable collection of webpart properties
		/// </summary>
		/// <value>The properties.</value>
		[SafProperty(Summary = @"WebPart property value collection.",
		Title = "WebPart properties",
		Example = @"<dictionary> 
                                    <entry key=""StringKey1"" value=""AStringValue"" />
                                    <entry key=""IntKey1"">
                                      <value type=""int"">3</value>
                                    </entry>
                                    <entry key=""ListKey1"">
                                        <list element-type=""string"">
                                          <value>string 1</value>
                                          <value>string 2</value>
                                        </list>
                                    </entry>
                                  </dictionary>",
		SerializedExample = @"<Dictionary type=""Lorsafen.Utils.SerializableObjectDictionary`1[[System.String]]"">
					                <item type=""System.String"">
						                <key>
							                <string>FieldName</string>
						                </key>
						                <value>
							                <string>PublishingPageContent</string>
						                </value>
					                </item>
					                <item type=""System.String"">
						                <key>
							                <string>FieldValue</string>
						                </key>
						                <value>
							                <string>Introductionnnnnnnnnnnnnnn</string>
						                </value>
					                </item>
				                </Dictionary>",
		Required = true, InputHint = InputHint.TextArea)]
		public SerializableObjectDictionary<string> Properties
		{
			// Returns the same dictionary instance that was assigned, so entries changed through
			// the getter change the entity itself. The value is null until it is set.
			get { return properties; }
			set { properties = value; }
		}

		/// <summary>
		/// Backing fields. The strings and the dictionary start as null, and the scope starts at
		/// its enum zero value, until the setters fill them.
		/// </summary>
		private SerializableObjectDictionary<string> properties;
		private string pageName;
		private string webPartID;
		private string folderUrl;
		private PersonalizationScope personalizationScope;
	}
}
