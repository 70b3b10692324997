/*
 * Holds the XML-serializable settings for a content type operation. The name, group and report
 * file name are stored as attributes, and five nullable switches are stored as elements.
 */
using System;
using System.Xml.Serialization;

using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    [Serializable]
    public class ContentTypeInfo : WSSEntityBase
    {
        /// <summary>
        /// The field initializers are the defaults. An object built without these elements, such as
        /// by XmlSerializer when they are absent, keeps report-only mode and system-type exclusion
        /// on and the other three switches off.
        /// </summary>
        private bool? reportOnlyMode = true;
        private bool? excludeSystem = true;
        private bool? updateFields = false;
        private bool? verboseReporting = false;
        private bool? removeColumns = false;
        private string contentTypeName;
        private string reportFileName;
        private string contentTypeGroupName;

        /// <summary>
        /// Unlike its siblings, this property has no XmlElement attribute; it is serialized as an
        /// element all the same.
        /// </summary>
        public bool? RemoveColumns
        {
            get { return removeColumns; }
            set { removeColumns = value; }
        }


        /// <summary>
        /// IsNullable=true writes a null value as an element marked xsi:nil instead of dropping it.
        /// Reading that element back yields null, which replaces the default true.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public bool? ExcludeSystemTypes
        {
            get { return excludeSystem; }
            set { excludeSystem = value; }
        }
        [XmlElement(IsNullable=true)]
        public bool? UpdateFields
        {
            get { return updateFields; }
            set { updateFields = value; }
        }
        [XmlElement(IsNullable=true)]
        public bool? ReportOnlyMode
        {
            get { return reportOnlyMode; }
            set { reportOnlyMode = value; }
        }
        [XmlElement(IsNullable=true)]
        public bool? VerboseReporting
        {
            get { return verboseReporting; }
            set { verboseReporting = value; }
        }
        /// <summary>
        /// Attributes are written only when the string is not null, and an absent attribute leaves
        /// the field null.
        /// </summary>
        [XmlAttribute]
        public string ReportFileName
        {
            get { return reportFileName; }
            set { reportFileName = value; }
        }
        [XmlAttribute]
        public string ContentTypeName
        {
            get { return contentTypeName; }
            set { contentTypeName = value; }
        }
        [XmlAttribute]
        public string ContentTypeGroupName
        {
            get { return contentTypeGroupName; }
            set { contentTypeGroupName = value; }
        }
    }
}
