using System;
using Lorsafen.Saf.Attributes;
using System.IO;
using System.Xml;
using Lorsafen.Saf.Engine;
using System.Xml.Serialization;
using System.Web;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
	/// <summary>
	/// A set of CAML elements to expand.
	/// </summary>
    [Serializable]
    [SafClass(Title = "Elements Info", ReleaseStatus = ReleaseStatus.Beta, Summary = "Defines the parameters to spoecify a file containing CAML XML.")]
	public class ElementsInfo : WSSEntityBase
	{
        private string filePath;
        /// <summary>
        /// Null means the switch was not given, which differs from false. IsNullable on the
        /// properties makes a null serialize as an element marked xsi:nil rather than being left
        /// out.
        /// </summary>
        private Nullable<bool> removeInChild;
        /// <summary>
        /// Holds the same three states as removeInChild: null when not set, otherwise true or
        /// false.
        /// </summary>
        private Nullable<bool> pushChanges;

        /// <summary>
        /// The Path to the file to imnport.
        /// </summary>
        /// <remarks>
        /// Currently only <![CDATA[<ContentTypes>]]> or <![CDATA[<Field>]]>elements are supported. 
        /// </remarks>
        [SafProperty(InputHint=InputHint.FileSelector, Summary="The local file Path containing the CAML compliant Xml File.",
             Required=true, Title="File Path",  Example=@"C:\Program Files\Common Files\microsoft shared\Web Server Extensions\12\TEMPLATE\FEATURES\YourFeature\Elements.xml",
             Remarks="Currently only <![CDATA[<ContentTypes>]]> or <![CDATA[<Field>]]>elements are supported. ")]
        public string FilePath
        {
            get { return filePath; }
            // The setter accepts any value, including null or an empty string. No check is made
            // here.
            set { filePath = value; }
        }

        /// <summary>
        /// Specifies whether to removed the columns on the child Content types if the child contains a resident version.
        /// </summary>
        [SafProperty(InputHint=InputHint.Input, Summary="Gets or sets a value specifying whether to remove the Columns from the Child content Types if they are resident.", Example="false", 
        Remarks=" <p>If this entity is used within the 'EnsureContentType' Action  then specifying 'True' will remove the fields in the child content types. (This may result in loss of data).</p>", 
            Required=false, Title="Remove In Child")]
		[XmlElement(IsNullable=true)]
        public Nullable<bool> RemoveInChild
        {
            get
            {
                return removeInChild;
            }
            set
            {
                removeInChild = value;
            }
        }

        /// <summary>
        /// The RemoveInChild property
        /// </summary>
        [XmlElement(IsNullable=true)]
        [Obsolete]
        public Nullable<bool> UndoRemoveContentTypes
        {
            // Reads and writes the removeInChild field, so this and RemoveInChild are one value.
            // Serializing writes both elements with the same value. When reading, whichever
            // element comes last in the XML wins.
            get
            {
                return removeInChild;
            }
            set
            {
                removeInChild = value;
            }
        }

        /// <summary>
        /// Pushes ContentType changes down to the child ContentTypes. Should ordinarily match the DeployWithServerDefault element in well formed  <![CDATA[<ContentType>]]>  elements.
        /// </summary>
		[XmlElement(IsNullable=true)]
        [SafProperty(InputHint=InputHint.Input, Summary="Gets or sets a value specifying whether to Push the changes down to the underlying child Content Types or child Colummns.", Example="false", Remarks=" <p>If this entity is used within the 'EnsureContentType' Action  then specifying 'True' will " +
            "cause any changes to the content type or its Field Refs, XmlDocuments or Folders will be propogated to the Child Content Type (usually associated with a list).</p>", Required=false, Title="Remove In Child")]
        public Nullable<bool> PushChangesToList
        {
            get { return pushChanges; }
            set { pushChanges = value; }
        }



    }
}
